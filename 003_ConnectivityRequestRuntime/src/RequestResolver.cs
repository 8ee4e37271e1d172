using System;
using Connectivity.Request.Runtime.Attributes;
using Connectivity.Request.Runtime.Util;

namespace Connectivity.Request.Runtime
{
    /// <summary>
    /// Finds a request's RequestAttribute, and creates a recorded request from the registry.
    /// </summary>
    public static class RequestResolver
    {
        /// <summary>
        /// A request class without a RequestAttribute runs under its type name; a script needs the
        /// attribute to record or replay it.
        /// </summary>
        public static RequestAttribute GetRequestAttributeIRequest(IRequest req, bool isScript)
        {
            Type reqType = req.GetType();
            RequestAttribute reqAttr = (RequestAttribute)Attribute.GetCustomAttribute(reqType, typeof(RequestAttribute));
            if (reqAttr != null) { return reqAttr; }

            if (isScript)
            {
                throw new RequestRuntimeException("The request has no RequestAttribute.", null, reqType,
                    Guid.Empty, Guid.Empty, RequestRuntimeExceptionEnum.ConstructRequest);
            }
            return new RequestAttribute(reqType.FullName, 0, Guid.Empty.ToString());
        }

        /// <summary>
        /// Creates the request type that the registry holds under the recorded id.
        /// </summary>
        public static IRequest Resolve(RequestContext rc, string name, string id, long version)
        {
            Type reqType = rc.RegistryService[id];
            if (reqType == null)
            {
                throw new RequestRuntimeException("The request " + name + " (version " + version + ") is not registered.",
                    null, null, new Guid(id), Guid.Empty, RequestRuntimeExceptionEnum.ConstructRequest);
            }

            return (IRequest)Activator.CreateInstance(reqType);
        }
    }
}
