/*
 * Holds one watched folder's four path and text values and writes or reads them as a SharedFolder
 * XML element. That element has one child per property, in a fixed order.
 */
using System.Xml;

namespace Connectivity.Request.VDrive.Currency
{
    /// <summary>
    /// A folder that a VDrive watches, with the network path it is shared under.
    /// </summary>
    public class SharedFolder
    {
        public string LocalPath { get; set; }
        public string NetworkPath { get; set; }
        public string Description { get; set; }
        public string SubstPath { get; set; }

        /// <summary>
        /// A null property is written as an empty element, which ReadXml reads back as an empty
        /// string, not null.
        /// </summary>
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("SharedFolder");
            writer.WriteElementString("LocalPath", LocalPath);
            writer.WriteElementString("NetworkPath", NetworkPath);
            writer.WriteElementString("Description", Description);
            writer.WriteElementString("SubstPath", SubstPath);
            writer.WriteEndElement();
        }

        /// <summary>
        /// ReadElementString expects the children in exactly the order WriteXml writes them and
        /// throws an XmlException when one is missing or out of place. Afterwards the reader sits
        /// past the closing tag, so callers can loop over sibling SharedFolder elements.
        /// </summary>
        internal static SharedFolder ReadXml(XmlReader reader)
        {
            SharedFolder folder = new SharedFolder();
            reader.ReadStartElement("SharedFolder");
            folder.LocalPath = reader.ReadElementString("LocalPath");
            folder.NetworkPath = reader.ReadElementString("NetworkPath");
            folder.Description = reader.ReadElementString("Description");
            folder.SubstPath = reader.ReadElementString("SubstPath");
            reader.ReadEndElement();
            return folder;
        }
    }
}
