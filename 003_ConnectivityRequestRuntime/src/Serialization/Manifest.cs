/*
 * Stores a recording's RuntimeProperties as the package's manifest part and loads them back.
 * WriteToPackage writes a Manifest root element with one Property element per property, whose Name
 * and Value attributes hold its key and value. GetManifestFromPackage reads those elements into a
 * fresh RuntimeProperties and wraps that in a new Manifest.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Connectivity.Request.Runtime.Serialization
{
    /// <summary>
    /// The package's manifest part: one Property element a runtime property.
    /// </summary>
    public class Manifest
    {
        private const string MANIFEST_ELEMENT = "Manifest";
        private const string PROPERTY_ELEMENT = "Property";
        private const string NAME_ATTRIBUTE = "Name";
        private const string VALUE_ATTRIBUTE = "Value";

        public Manifest(RuntimeProperties properties)
        {
            Properties = properties;
        }

        public RuntimeProperties Properties { get; private set; }

        /// <summary>
        /// Replaces the manifest part's content.
        /// </summary>
        internal void WriteToPackage(RequestPackage package)
        {
            using (Stream stream = package.ManifestStream)
            {
                // Truncates the part first, so a manifest shorter than the one already stored
                // leaves none of the old bytes after the new closing tag.
                stream.SetLength(0);
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartElement(MANIFEST_ELEMENT);
                    foreach (KeyValuePair<string, string> property in Properties.Items)
                    {
                        writer.WriteStartElement(PROPERTY_ELEMENT);
                        writer.WriteAttributeString(NAME_ATTRIBUTE, property.Key);
                        writer.WriteAttributeString(VALUE_ATTRIBUTE, property.Value);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
        }

        internal static Manifest GetManifestFromPackage(RequestPackage package)
        {
            RuntimeProperties properties = new RuntimeProperties();
            using (Stream stream = package.ManifestStream)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                // Selects only the Property children of the root element. The names are loaded
                // through AddInternalProperty, so a name that appears twice keeps its last value.
                foreach (XmlElement property in doc.DocumentElement.SelectNodes(PROPERTY_ELEMENT))
                {
                    properties.AddInternalProperty(property.GetAttribute(NAME_ATTRIBUTE), property.GetAttribute(VALUE_ATTRIBUTE));
                }
            }
            return new Manifest(properties);
        }
    }
}
