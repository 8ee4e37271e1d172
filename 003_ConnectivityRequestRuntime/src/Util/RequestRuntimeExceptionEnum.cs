/*
 * Categories carried by runtime exceptions; the serializer tags read and write failures of request
 * XML with the matching member.
 */
using Connectivity.Request.Runtime.Attributes;

namespace Connectivity.Request.Runtime.Util
{
    public enum RequestRuntimeExceptionEnum
    {
        Error,
        ScriptCompatibility,
        LoadLibrary,
        ConstructRequest,
        GetRequestEventArgs,
        ReadRequestInputXML,
        ReadRequestOutputXML,
        WriteRequestInputXML,
        WriteRequestOutputXML,
        ExecuteRequest,
        ValidateRequest,
        ReplayCancelled
    }   
}
