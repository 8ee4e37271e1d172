/*
 * Supplies the parts that every VDrive request shares. These are the HostName input element, a
 * validation that accepts every request, a Connect helper that turns a missing service into an
 * exception, and converters from the service's objects to the serializable SharedFolder and
 * VDriveConfiguration. Subclasses that add input call the base input methods first, so HostName is
 * always the first input element.
 */
using System.Xml;
using Connectivity.Request.Runtime;
using Connectivity.Request.VDrive.Currency;
using Connectivity.Request.VDrive.Util;
using VDriveService;

namespace Connectivity.Request.VDrive.Requests
{
    /// <summary>
    /// Base of the requests to the VDrive service of one host; the host name is the first input.
    /// </summary>
    internal abstract class VDriveRequest : IRequest
    {
        /// <summary>
        /// Set by the caller or by ReadRequestInputXml, and passed to every service lookup.
        /// </summary>
        public string HostName;

        public RequestEventArgs GetRequestEventArgs()
        {
            return new RequestEventArgs(this);
        }

        public abstract void ExecuteRequest(RequestContext rContext);
        public abstract void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version);
        public abstract void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer);

        public virtual void ReadRequestInputXml(RequestContext rContext, XmlReader reader, long version)
        {
            // A subclass with more input calls this first and then reads its own elements after
            // it.
            HostName = reader.ReadElementString("HostName");
        }

        public virtual void WriteRequestInputXml(RequestContext rContext, XmlWriter writer)
        {
            writer.WriteElementString("HostName", HostName);
        }

        public bool ValidateRequest(RequestContext rContext, ref string message)
        {
            // Returns true and leaves message unchanged, so no request is rejected at validation.
            return true;
        }

        /// <summary>
        /// The service of the host; VDriveCommunicationException when none answers.
        /// </summary>
        protected VDriveServiceHost Connect()
        {
            VDriveServiceHost service = VDriveServiceHost.Connect(HostName);
            // Failing here gives every caller of Connect an exception that names the host, instead
            // of a null service.
            if (service == null) { throw new VDriveCommunicationException(HostName); }
            return service;
        }

        /// <summary>
        /// Copies the four properties one to one, so the result can be serialized without the
        /// service.
        /// </summary>
        protected static SharedFolder ToSharedFolder(Share share)
        {
            return new SharedFolder
            {
                LocalPath = share.LocalPath,
                NetworkPath = share.NetworkPath,
                Description = share.Description,
                SubstPath = share.SubstPath
            };
        }

        /// <summary>
        /// Access is Public when IsPublic is true and Private otherwise, the reverse of the mapping
        /// in SetConfigurationRequest.
        /// </summary>
        protected static VDriveConfiguration ToConfiguration(VDriveServiceHost service)
        {
            return new VDriveConfiguration
            {
                Name = service.Name,
                ComputerName = service.ComputerName,
                NetworkLocation = service.NetworkLocation,
                Access = service.IsPublic ? ExcutionAccess.Public : ExcutionAccess.Private,
                ImageStoreLocation = service.ImageStoreLocation
            };
        }
    }
}
