/*
 * Keeps a service's property array and a state that starts as Stopped. In this base class, Start
 * and Stop only set that state, and a derived service can override them to do more.
 */
namespace Connectivity.Request.Runtime.Services
{
    /// <summary>
    /// Base of the runtime's services: keeps the properties and the started or stopped state.
    /// </summary>
    internal abstract class RequestRuntimeService : IRequestRuntimeService
    {
        private RequestServiceProperty[] m_properties;
        private RequestServiceRuntimeState m_state = RequestServiceRuntimeState.Stopped;

        protected RequestRuntimeService(RequestServiceProperty[] properties)
        {
            // The array reference is stored without a copy, so Properties returns this same array,
            // and a null argument stays null.
            m_properties = properties;
        }

        public RequestServiceRuntimeState State { get { return m_state; } }

        public RequestServiceProperty[] Properties { get { return m_properties; } }

        public virtual void Start()
        {
            m_state = RequestServiceRuntimeState.Started;
        }

        public virtual void Stop()
        {
            m_state = RequestServiceRuntimeState.Stopped;
        }
    }
}
