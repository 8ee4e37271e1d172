using Connect.Logging;

namespace Connectivity.Request.Runtime.Services
{
    /// <summary>
    ///     This service receives logging messages from the request runtime.
    ///     The messages are currently discarded.
    /// </summary>
    internal class RequestLoggingService : RequestRuntimeService, IRequestLoggingService
    {
        /// <summary>
        /// Every message is discarded; Write does nothing.
        /// </summary>
        public RequestLoggingService(RequestServiceProperty[] properties) : base(properties) { }



        public void Write(string content)
        {
        }
    }
}
