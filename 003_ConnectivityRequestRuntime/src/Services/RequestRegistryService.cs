using System;
using System.Collections.Generic;

namespace Connectivity.Request.Runtime.Services
{
    /// <summary>
    ///     The registry service defines a collection of key/value pairs 
    ///     that are visible and accessible to the entire request runtime 
    ///     services.
    /// </summary>
    /// <remarks>
    ///     To access the key/value pair, get the Registry service from the
    ///     RequestContext and retrieve it by using the key.
    /// </remarks>
    internal class RequestRegistryService : RequestRuntimeService, IRequestRegistryService
    {
        /// <summary>
        /// Maps names to Types, visible to all runtime services.
        /// </summary>
        public Dictionary<string, Type> m_registry = new Dictionary<string, Type>();

        public RequestRegistryService(RequestServiceProperty[] properties) : base(properties) { }

        public Type this[string key]
        {
            get
            {
                // A missing key returns null instead of throwing.
                if (!m_registry.ContainsKey(key)) { return null; }

                return m_registry[key];
            }
            set
            {
                // Keys are write-once; assigning an existing key throws, even with the same value.
                if (m_registry.ContainsKey(key))
                {
                    throw new Exception();
                }

                m_registry[key] = value;
            }
        }
    }
}
