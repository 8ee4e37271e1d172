/*
 * Defines four requests against a host's VDrive service: reading and writing its configuration,
 * checking whether it answers, and listing the hosts where one answers. Each request fills its
 * output field in ExecuteRequest and serializes that field in its output XML methods. The base
 * class reads and writes the host name as the first input element, and only
 * SetConfigurationRequest adds more input after it.
 */
using System.Collections.Generic;
using System.Xml;
using Connectivity.Request.Runtime;
using Connectivity.Request.Runtime.Attributes;
using Connectivity.Request.VDrive.Currency;
using VDriveService;

namespace Connectivity.Request.VDrive.Requests
{
    /// <summary>
    /// Reads the VDrive's configuration.
    /// </summary>
    [Request("VDrive.GetConfiguration", 1, "8f1d6a2e-3b4c-4d5e-9f60-718293a4b5c1")]
    internal class GetConfigurationRequest : VDriveRequest
    {
        /// <summary>
        /// Null until ExecuteRequest or ReadRequestOutputXml sets it, and WriteRequestOutputXml
        /// needs it set.
        /// </summary>
        public VDriveConfiguration Configuration;

        public override void ExecuteRequest(RequestContext rContext)
        {
            // Connect throws VDriveCommunicationException when no service answers, and
            // Configuration then stays as it was.
            Configuration = ToConfiguration(Connect());
        }

        /// <summary>
        /// The version argument is ignored, so every version is read with the one layout that
        /// WriteRequestOutputXml writes.
        /// </summary>
        public override void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version)
        {
            Configuration = VDriveConfiguration.ReadXml(reader);
        }

        public override void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer)
        {
            Configuration.WriteXml(writer);
        }
    }

    /// <summary>
    /// Writes the VDrive's name, network location, access and image store; the output is the
    /// configuration that the service then holds.
    /// </summary>
    [Request("VDrive.SetConfiguration", 1, "8f1d6a2e-3b4c-4d5e-9f60-718293a4b5c2")]
    internal class SetConfigurationRequest : VDriveRequest
    {
        public VDriveConfiguration Configuration;
        /// <summary>
        /// Configuration is the input. Result is read back from the service after the writes, so it
        /// shows the values the service now holds.
        /// </summary>
        public VDriveConfiguration Result;

        public override void ExecuteRequest(RequestContext rContext)
        {
            VDriveServiceHost service = Connect();
            // ComputerName from the input is not sent. Access becomes IsPublic, with Public giving
            // true and Private giving false.
            service.Name = Configuration.Name;
            service.NetworkLocation = Configuration.NetworkLocation;
            service.IsPublic = Configuration.Access == ExcutionAccess.Public;
            service.ImageStoreLocation = Configuration.ImageStoreLocation;
            // This reads from the same service object after the four assignments, so Result
            // reflects them along with the service's ComputerName.
            Result = ToConfiguration(service);
        }

        public override void ReadRequestInputXml(RequestContext rContext, XmlReader reader, long version)
        {
            // The base reads the HostName element first, so the VDriveConfiguration element must
            // follow it, and WriteRequestInputXml keeps that order.
            base.ReadRequestInputXml(rContext, reader, version);
            Configuration = VDriveConfiguration.ReadXml(reader);
        }

        public override void WriteRequestInputXml(RequestContext rContext, XmlWriter writer)
        {
            base.WriteRequestInputXml(rContext, writer);
            Configuration.WriteXml(writer);
        }

        public override void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version)
        {
            Result = VDriveConfiguration.ReadXml(reader);
        }

        public override void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer)
        {
            Result.WriteXml(writer);
        }
    }

    /// <summary>
    /// Whether a VDrive service answers on the host.
    /// </summary>
    [Request("VDrive.Ping", 1, "8f1d6a2e-3b4c-4d5e-9f60-718293a4b5c3")]
    internal class PingRequest : VDriveRequest
    {
        public bool Online;

        public override void ExecuteRequest(RequestContext rContext)
        {
            // This uses the static Connect and not the base helper, so a host with no answering
            // service gives false instead of an exception.
            Online = VDriveServiceHost.Connect(HostName) != null;
        }

        public override void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version)
        {
            // XmlConvert writes "true" or "false", which ReadElementContentAsBoolean parses back
            // from the Online element in no namespace.
            Online = reader.ReadElementContentAsBoolean("Online", string.Empty);
        }

        public override void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer)
        {
            writer.WriteElementString("Online", XmlConvert.ToString(Online));
        }
    }

    /// <summary>
    /// The hosts on which a VDrive service answers; the host name input is not used.
    /// </summary>
    [Request("VDrive.Discover", 1, "8f1d6a2e-3b4c-4d5e-9f60-718293a4b5c4")]
    internal class DiscoverRequest : VDriveRequest
    {
        public string[] HostNames;

        public override void ExecuteRequest(RequestContext rContext)
        {
            HostNames = VDriveServiceHost.Discover();
        }

        public override void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version)
        {
            List<string> hostNames = new List<string>();
            // Reads consecutive Host elements until the next node is not one, so an output with no
            // hosts gives an empty array, not null.
            while (reader.IsStartElement("Host")) { hostNames.Add(reader.ReadElementString("Host")); }
            HostNames = hostNames.ToArray();
        }

        public override void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer)
        {
            // An empty array writes no elements, which ReadRequestOutputXml turns back into an
            // empty array.
            foreach (string hostName in HostNames) { writer.WriteElementString("Host", hostName); }
        }
    }
}
