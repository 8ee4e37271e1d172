using System;

namespace Connectivity.Request.Runtime.Services
{
    /// <summary>
    /// Provides an interface for a service registry
    /// </summary>
    public interface IRequestRegistryService
    {
        /// <summary>
        /// Indexer for the given registry implementation.  
        /// </summary>
        Type this[String key]
        {
            get;
            set;
        }
    }
}
