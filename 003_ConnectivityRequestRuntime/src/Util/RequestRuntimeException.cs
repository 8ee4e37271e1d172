using System;

namespace Connectivity.Request.Runtime.Util
{
    /// <summary>
    /// A failure of the runtime at one step of a request's lifecycle, with the request's type and
    /// ids; the step's own exception is the inner exception.
    /// </summary>
    public class RequestRuntimeException : Exception
    {
        public RequestRuntimeException(string message, Exception innerException, Type requestType,
            Guid classId, Guid instanceId, RequestRuntimeExceptionEnum exceptionType)
            : base(message, innerException)
        {
            RequestType = requestType;
            ClassId = classId;
            InstanceId = instanceId;
            ExceptionType = exceptionType;
        }

        /// <summary>
        /// Takes the request type and ids from the request's event arguments.
        /// </summary>
        public RequestRuntimeException(string message, Exception innerException, RequestEventArgs reqArgs,
            RequestRuntimeExceptionEnum exceptionType)
            : this(message, innerException, reqArgs.Request.GetType(), reqArgs.RequestAttribute.Id,
                   reqArgs.InstanceId, exceptionType)
        {
        }

        public Type RequestType { get; private set; }

        public Guid ClassId { get; private set; }

        public Guid InstanceId { get; private set; }

        public RequestRuntimeExceptionEnum ExceptionType { get; private set; }

        /// <summary>
        /// True once the exception stopped a recording.
        /// </summary>
        public bool IsRecording { get; set; }
    }

    /// <summary>
    /// The message and type written into a recording for an exception.
    /// </summary>
    public static class RequestExceptionExtensions
    {
        /// <summary>
        /// A runtime wrapper gives its inner exception's message, the failure of the request itself.
        /// </summary>
        public static string RequestXmlMessage(this Exception ex)
        {
            return RecordedException(ex).Message;
        }

        public static string RequestXmlType(this Exception ex)
        {
            return RecordedException(ex).GetType().FullName;
        }

        private static Exception RecordedException(Exception ex)
        {
            if (ex is RequestRuntimeException && ex.InnerException != null)
                return ex.InnerException;
            return ex;
        }
    }
}
