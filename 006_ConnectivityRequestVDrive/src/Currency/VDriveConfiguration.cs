/*
 * Defines the two access levels and a configuration record that round-trips through a
 * VDriveConfiguration XML element. The element has one child per property in a fixed order. The
 * configuration requests use WriteXml and ReadXml for their input and output.
 */
using System;
using System.Xml;

namespace Connectivity.Request.VDrive.Currency
{
    /// <summary>
    /// Who may run requests on a VDrive: its own machine only, or any.
    /// </summary>
    public enum ExcutionAccess
    {
        Private,
        Public
    }

    /// <summary>
    /// A VDrive's settings as its service holds them.
    /// </summary>
    public class VDriveConfiguration
    {
        public string Name { get; set; }
        public string ComputerName { get; set; }
        public string NetworkLocation { get; set; }
        public ExcutionAccess Access { get; set; }
        public string ImageStoreLocation { get; set; }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("VDriveConfiguration");
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("ComputerName", ComputerName);
            writer.WriteElementString("NetworkLocation", NetworkLocation);
            // Access is written by its member name, so Public becomes the text "Public" and
            // ReadXml can parse it back.
            writer.WriteElementString("Access", Access.ToString());
            writer.WriteElementString("ImageStoreLocation", ImageStoreLocation);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The children must come in the same order WriteXml writes them, or ReadElementString
        /// throws an XmlException.
        /// </summary>
        internal static VDriveConfiguration ReadXml(XmlReader reader)
        {
            VDriveConfiguration config = new VDriveConfiguration();
            reader.ReadStartElement("VDriveConfiguration");
            config.Name = reader.ReadElementString("Name");
            config.ComputerName = reader.ReadElementString("ComputerName");
            config.NetworkLocation = reader.ReadElementString("NetworkLocation");
            // Enum.Parse is case-sensitive here and throws ArgumentException for text that names
            // no member, including an empty Access element.
            config.Access = (ExcutionAccess)Enum.Parse(typeof(ExcutionAccess), reader.ReadElementString("Access"));
            config.ImageStoreLocation = reader.ReadElementString("ImageStoreLocation");
            reader.ReadEndElement();
            return config;
        }
    }
}
