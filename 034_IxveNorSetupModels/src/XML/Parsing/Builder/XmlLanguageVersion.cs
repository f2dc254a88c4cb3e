/*
 * Maps one Funktionsland or Sprachversion entry of the setup root. It holds the name, short code,
 * culture, display name, the UmwandelbarIn value as raw text, and its own Kontakt element.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlLanguageVersion
    {
        [XmlAttribute("Name")] public string Name { get; set; }

        [XmlAttribute("Kuerzel")] public string Key { get; set; }

        [XmlAttribute("UmwandelbarIn")] public string ConvertableTo { get; set; }

        [XmlAttribute("Kultur")] public string Culture { get; set; }

        [XmlAttribute("Anzeigename")]
        public string DisplayName { get; set; }

        [XmlElement("Kontakt")]
        public XmlContact Contact { get; set; }
    }
}
