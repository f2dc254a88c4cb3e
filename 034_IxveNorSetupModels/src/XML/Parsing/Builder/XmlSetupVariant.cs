/*
 * Holds one setup variant read from attributes: a name, a name suffix, an MSI-container flag and a
 * parameter string, none of them parsed here.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlSetupVariant
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("Namenszusatz")]
        public string NameAddition { get; set; }
        [XmlAttribute("MitMsiContainer")]
        public string WithMsiContainer { get; set; }
        [XmlAttribute("Parameter")]
        public string Parameter { get; set; }
    }
}
