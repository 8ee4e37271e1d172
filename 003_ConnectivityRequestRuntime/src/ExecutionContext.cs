using System;
using Connectivity.Request.Runtime.Serialization;

namespace Connectivity.Request.Runtime
{
    /// <summary>
    /// Carries an asynchronous request from BeginExecute to EndExecute.
    /// </summary>
    internal class ExecutionContext
    {
        public ExecutionContext(IRequest req, RequestInstance reqInstance, RequestCompleteDelegate completed,
            RequestPercentCompleteDelegate percentCompleted)
        {
            Request = req;
            RequestInstance = reqInstance;
            Completed = completed;
            PercentCompleted = percentCompleted;
        }

        public IRequest Request { get; private set; }

        public RequestInstance RequestInstance { get; private set; }

        public RequestCompleteDelegate Completed { get; private set; }

        public RequestPercentCompleteDelegate PercentCompleted { get; private set; }

        /// <summary>
        /// Set when the event arguments could not be made; the request did not run.
        /// </summary>
        public Exception Exception { get; set; }

        public RequestContext RequestContext { get; set; }
    }
}
