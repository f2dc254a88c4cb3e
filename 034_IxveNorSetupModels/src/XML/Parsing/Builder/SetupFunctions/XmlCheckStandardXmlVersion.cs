/*
 * Setup function read from a PruefeXmlVersion item. It adds a version, a file path and a
 * server-installation flag, each kept as raw attribute text.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlCheckStandardXmlVersion : XmlSetupFunction
    {
        [XmlAttribute("Version")]
        public string Version { get; set; }
        [XmlAttribute("DateiPfad")]
        public string Path { get; set; }
        [XmlAttribute("Serverinstallation")]
        public string AtServerinstallation { get; set; }
    }
}
