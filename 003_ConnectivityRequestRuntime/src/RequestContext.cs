using System;
using System.Collections.Generic;
using Connectivity.Request.Runtime.Serialization;
using Connectivity.Request.Runtime.Services;

namespace Connectivity.Request.Runtime
{
    /// <summary>
    /// What one execution of a request runs with: its event arguments, its instance, the runtime's
    /// services and properties set along the way.
    /// </summary>
    public class RequestContext
    {
        private RuntimeServiceManager m_serviceManager;
        private Dictionary<string, object> m_properties = new Dictionary<string, object>();

        internal RequestContext(RuntimeServiceManager serviceManager, RequestEventArgs reqArgs,
            RequestInstance reqInstance, RequestPercentCompleteDelegate percentComplete)
        {
            m_serviceManager = serviceManager;
            RequestArgs = reqArgs;
            RequestInstance = reqInstance;
            PercentComplete = percentComplete;
        }

        public RequestEventArgs RequestArgs { get; private set; }

        public RequestInstance RequestInstance { get; private set; }

        /// <summary>
        /// Null for a synchronous request.
        /// </summary>
        public RequestPercentCompleteDelegate PercentComplete { get; private set; }

        /// <summary>
        /// The registry of request types that the runtime's libraries filled.
        /// </summary>
        public IRequestRegistryService RegistryService
        {
            get { return m_serviceManager.GetService<IRequestRegistryService>(); }
        }

        public void SetProperty(string key, object value)
        {
            m_properties[key] = value;
        }

        /// <summary>
        /// A key that was never set gives null.
        /// </summary>
        public object GetProperty(string key)
        {
            object value;
            m_properties.TryGetValue(key, out value);
            return value;
        }
    }
}
