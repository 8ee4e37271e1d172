using System.Collections.Generic;
using Connectivity.Request.Runtime.Services;

namespace Connectivity.Request.Runtime
{
    /// <summary>
    /// Holds the runtime's services; requests reach them through their RequestContext.
    /// </summary>
    internal class RuntimeServiceManager
    {
        private List<IRequestRuntimeService> m_services;

        public RuntimeServiceManager(params IRequestRuntimeService[] services)
        {
            m_services = new List<IRequestRuntimeService>(services);
        }

        /// <summary>
        /// The first service of the given type, or null when none is held.
        /// </summary>
        public T GetService<T>() where T : class
        {
            foreach (IRequestRuntimeService service in m_services)
            {
                if (service is T) { return (T)service; }
            }
            return null;
        }

        public void Start()
        {
            foreach (IRequestRuntimeService service in m_services) { service.Start(); }
        }

        public void Stop()
        {
            foreach (IRequestRuntimeService service in m_services) { service.Stop(); }
        }
    }
}
