using System;

namespace Connectivity.Request.VDrive.Util
{
    /// <summary>
    /// No VDrive service answers on the host.
    /// </summary>
    public class VDriveCommunicationException : Exception
    {
        public VDriveCommunicationException(string hostName)
            : base("No VDrive service answers on " + hostName + ".")
        {
            HostName = hostName;
        }

        public string HostName { get; private set; }
    }
}
