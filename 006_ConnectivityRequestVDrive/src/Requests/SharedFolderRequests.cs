/*
 * Defines three requests on a host's watched folders: listing them, adding one and removing one.
 * Each converts the service's Share results to SharedFolder through the base ToSharedFolder and
 * writes them as SharedFolder elements. The two requests that change the list send their paths as
 * input elements after the host name that the base class writes first.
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
    /// The folders that the VDrive watches.
    /// </summary>
    [Request("VDrive.GetSharedFolders", 1, "8f1d6a2e-3b4c-4d5e-9f60-718293a4b5c5")]
    internal class GetSharedFoldersRequest : VDriveRequest
    {
        public List<SharedFolder> Folders;

        public override void ExecuteRequest(RequestContext rContext)
        {
            // A new list is made on each execute, so running the request again replaces the
            // folders instead of appending to them.
            Folders = new List<SharedFolder>();
            foreach (Share share in Connect().GetShares()) { Folders.Add(ToSharedFolder(share)); }
        }

        public override void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version)
        {
            Folders = new List<SharedFolder>();
            // Reads SharedFolder siblings until another element or an end tag follows, so an empty
            // output gives an empty list.
            while (reader.IsStartElement("SharedFolder")) { Folders.Add(SharedFolder.ReadXml(reader)); }
        }

        public override void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer)
        {
            // An empty list writes nothing, and ReadRequestOutputXml reads that back as an empty
            // list.
            foreach (SharedFolder folder in Folders) { folder.WriteXml(writer); }
        }
    }

    /// <summary>
    /// Starts watching a folder; the output is the folder as the service shares it.
    /// </summary>
    [Request("VDrive.Manage", 1, "8f1d6a2e-3b4c-4d5e-9f60-718293a4b5c6")]
    internal class ManageRequest : VDriveRequest
    {
        public string LocalPath;
        public string Description;
        public string SubstPath;
        /// <summary>
        /// LocalPath, Description and SubstPath are the input. Folder is the output and holds the
        /// share as the service returns it, including the NetworkPath that the service chose.
        /// </summary>
        public SharedFolder Folder;

        public override void ExecuteRequest(RequestContext rContext)
        {
            // Connect throws VDriveCommunicationException when no service answers, and Folder is
            // then not set.
            Folder = ToSharedFolder(Connect().Manage(LocalPath, Description, SubstPath));
        }

        public override void ReadRequestInputXml(RequestContext rContext, XmlReader reader, long version)
        {
            // HostName is read first, then the three inputs in the same order that
            // WriteRequestInputXml writes them. Any other order makes ReadElementString throw.
            base.ReadRequestInputXml(rContext, reader, version);
            LocalPath = reader.ReadElementString("LocalPath");
            Description = reader.ReadElementString("Description");
            SubstPath = reader.ReadElementString("SubstPath");
        }

        public override void WriteRequestInputXml(RequestContext rContext, XmlWriter writer)
        {
            base.WriteRequestInputXml(rContext, writer);
            // A null input is written as an empty element and reads back as an empty string.
            writer.WriteElementString("LocalPath", LocalPath);
            writer.WriteElementString("Description", Description);
            writer.WriteElementString("SubstPath", SubstPath);
        }

        public override void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version)
        {
            Folder = SharedFolder.ReadXml(reader);
        }

        public override void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer)
        {
            Folder.WriteXml(writer);
        }
    }

    /// <summary>
    /// Stops watching the folder with a local or network path; the output is the folder removed.
    /// </summary>
    [Request("VDrive.UnManage", 1, "8f1d6a2e-3b4c-4d5e-9f60-718293a4b5c7")]
    internal class UnManageRequest : VDriveRequest
    {
        /// <summary>
        /// Path is the input. Folder is the output and holds the folder as the service reports it
        /// on removal.
        /// </summary>
        public string Path;
        public SharedFolder Folder;

        public override void ExecuteRequest(RequestContext rContext)
        {
            // ToSharedFolder reads the returned share's properties directly, so it needs a
            // non-null share.
            Folder = ToSharedFolder(Connect().UnManage(Path));
        }

        public override void ReadRequestInputXml(RequestContext rContext, XmlReader reader, long version)
        {
            // The base reads HostName first, so Path must be the second input element.
            base.ReadRequestInputXml(rContext, reader, version);
            Path = reader.ReadElementString("Path");
        }

        public override void WriteRequestInputXml(RequestContext rContext, XmlWriter writer)
        {
            base.WriteRequestInputXml(rContext, writer);
            writer.WriteElementString("Path", Path);
        }

        public override void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version)
        {
            Folder = SharedFolder.ReadXml(reader);
        }

        public override void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer)
        {
            Folder.WriteXml(writer);
        }
    }
}
