using System;
using Connectivity.Request.Runtime.Attributes;

namespace Connectivity.Request.Runtime
{
    /// <summary>
    /// Arguments of the request begin event: the request, its RequestAttribute, and the script,
    /// instance and thread that the executor stamps on it.
    /// </summary>
    public class RequestEventArgs : EventArgs
    {
        public RequestEventArgs(IRequest request)
        {
            Request = request;
            RequestAttribute = RequestResolver.GetRequestAttributeIRequest(request, false);
        }

        public IRequest Request { get; private set; }

        public RequestAttribute RequestAttribute { get; private set; }

        public ScriptEventArgs ScriptEventArgs { get; private set; }

        public Guid InstanceId { get; private set; }

        public int ThreadId { get; private set; }

        internal void SetAttributes(ScriptEventArgs scriptEventArgs, Guid instanceId, int threadId)
        {
            ScriptEventArgs = scriptEventArgs;
            InstanceId = instanceId;
            ThreadId = threadId;
        }
    }

    /// <summary>
    /// Arguments of the request end event.
    /// </summary>
    public class RequestResultEventArgs : EventArgs
    {
        public RequestResultEventArgs(ScriptEventArgs scriptEventArgs, RequestEventArgs reqArgs, RequestContext rc)
        {
            ScriptEventArgs = scriptEventArgs;
            RequestArgs = reqArgs;
            RequestContext = rc;
        }

        public ScriptEventArgs ScriptEventArgs { get; private set; }

        public RequestEventArgs RequestArgs { get; private set; }

        public RequestContext RequestContext { get; private set; }

        /// <summary>
        /// The first of the input, execution and output exceptions, or null when the request
        /// succeeded.
        /// </summary>
        public Exception Exception
        {
            get { return RequestContext.RequestInstance.TopMostException(); }
        }
    }

    /// <summary>
    /// Arguments of the script begin and end events: whether requests are recorded or replayed,
    /// and the package path.
    /// </summary>
    public class ScriptEventArgs : EventArgs
    {
        public ScriptEventArgs(ScriptType type, string path)
        {
            Type = type;
            Path = path;
        }

        public ScriptEventArgs(ScriptEventArgs other)
            : this(other.Type, other.Path)
        {
        }

        public ScriptType Type { get; private set; }

        public string Path { get; private set; }
    }
}
