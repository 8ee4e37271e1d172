using System;
using System.Security.Cryptography;
using System.Text;

namespace Connectivity.Request.Runtime.Serialization
{
    /// <summary>
    /// A class of recorded requests: the same request with the same serialized input. Its id is
    /// derived from both, so equal requests fall into one class.
    /// </summary>
    internal class RequestClass
    {
        public RequestClass(RequestContext rc)
        {
            Name = rc.RequestArgs.RequestAttribute.Name;
            RequestId = rc.RequestArgs.RequestAttribute.Id;
            string input = Convert.ToString(rc.GetProperty(RequestSerializer.WRITE_INPUT_DATA));
            Id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(RequestId + "|" + input)));
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public Guid RequestId { get; private set; }

        public long Executions { get; private set; }

        public TimeSpan ExecutionTime { get; private set; }

        public void IncrementInstanceExecution(TimeSpan executionTime)
        {
            Executions++;
            ExecutionTime += executionTime;
        }
    }
}
