/*
 * Reads a DummyPackage document root on top of the XmlTranslation base, taking name, position and
 * icon path from child element texts rather than attributes.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    [XmlRoot("DummyPackage")]
    public class XmlDummyPackage : XmlTranslation
    {
        [XmlElement("Name")] public string Name { get; set; }

        [XmlElement("Position")] public string Position { get; set; }

        [XmlElement("Icon")] public string IconPath { get; set; }
    }
}
