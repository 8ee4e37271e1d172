/*
 * Declares the contract each request type meets so the runtime can build its event arguments,
 * execute it, validate it and move its input and output to and from XML, plus callbacks for
 * completion and progress.
 */
using System;
using System.Xml;

namespace Connectivity.Request.Runtime
{
    public delegate void RequestCompleteDelegate(IRequest req, Exception e);
    internal delegate ExecutionContext RequestExecutionDelegate( ExecutionContext context );
    public delegate void RequestPercentCompleteDelegate(int percentage);

    public enum ScriptType
    {
        None = 0,
        Record = 1,
        Replay = 2
    }

    public interface IRequest
    {
        RequestEventArgs GetRequestEventArgs();
        void ExecuteRequest(RequestContext rContext);
        /// <summary>
        /// The version given is the one read from the recorded request header.
        /// </summary>
        void ReadRequestInputXml(RequestContext rContext, XmlReader reader, long version);
        void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version);
        void WriteRequestInputXml(RequestContext rContext, XmlWriter writer);
        void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer);
        bool ValidateRequest(RequestContext rContext, ref string message);
    }

    public interface IRequestLibrary
    {
        void RequestRuntimeStart();
        void RequestRuntimeStop();
    }
}
