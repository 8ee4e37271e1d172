using System;
using System.Collections.Generic;
using Connectivity.Request.Runtime.Services;

namespace Connectivity.Request.Runtime
{
    /// <summary>
    /// Runs requests: holds the services, starts the request libraries, and raises the request
    /// and script events.
    /// </summary>
    public class RequestRuntime
    {
        private RuntimeServiceManager m_serviceManager;
        private RequestExecutor m_executor;
        private IRequestLibrary[] m_libraries;
        private List<RequestExecutorNotification> m_notifications = new List<RequestExecutorNotification>();

        public event EventHandler<RequestEventArgs> RequestBegin;
        public event EventHandler<RequestResultEventArgs> RequestEnd;
        public event EventHandler<ScriptEventArgs> ScriptBegin;
        public event EventHandler<ScriptEventArgs> ScriptEnd;

        /// <summary>
        /// The libraries are started and stopped with the runtime.
        /// </summary>
        public RequestRuntime(params IRequestLibrary[] libraries)
        {
            m_libraries = libraries;
            m_serviceManager = new RuntimeServiceManager(
                new RequestRegistryService(new RequestServiceProperty[0]),
                new RequestLoggingService(new RequestServiceProperty[0]));
            m_executor = new RequestExecutor(this, m_serviceManager);
        }

        /// <summary>
        /// Runs requests without recording them.
        /// </summary>
        public RequestExecutor RequestExecutor { get { return m_executor; } }

        /// <summary>
        /// Where the libraries register their request types, under each one's RequestAttribute id.
        /// </summary>
        public IRequestRegistryService RegistryService
        {
            get { return m_serviceManager.GetService<IRequestRegistryService>(); }
        }

        public void Start()
        {
            m_serviceManager.Start();
            foreach (IRequestLibrary library in m_libraries) { library.RequestRuntimeStart(); }
        }

        /// <summary>
        /// Closes the recorders that this runtime created, then stops the libraries and services.
        /// </summary>
        public void Stop()
        {
            foreach (RequestExecutorNotification notification in m_notifications) { notification.ExecutorClose(); }
            m_notifications.Clear();
            foreach (IRequestLibrary library in m_libraries) { library.RequestRuntimeStop(); }
            m_serviceManager.Stop();
        }

        /// <summary>
        /// Creates a package at the path; every request run through the recorder's executor is
        /// recorded there. For a rebaseline the requests are recorded and not executed.
        /// </summary>
        public RequestRecorder CreateRequestRecorder(string requestRecordingPath, Boolean isForRebaseline)
        {
            RequestRecorder recorder = new RequestRecorder(this, m_serviceManager, requestRecordingPath, isForRebaseline);
            m_notifications.Add(recorder);
            return recorder;
        }

        internal void FireRequestBeginEvent(RequestEventArgs args)
        {
            if (RequestBegin != null) { RequestBegin(this, args); }
        }

        internal void FireRequestEndEvent(RequestResultEventArgs args)
        {
            if (RequestEnd != null) { RequestEnd(this, args); }
        }

        internal void FireScriptBeginEvent(ScriptEventArgs args)
        {
            if (ScriptBegin != null) { ScriptBegin(this, args); }
        }

        internal void FireScriptEndEvent(ScriptEventArgs args)
        {
            if (ScriptEnd != null) { ScriptEnd(this, args); }
        }
    }
}
