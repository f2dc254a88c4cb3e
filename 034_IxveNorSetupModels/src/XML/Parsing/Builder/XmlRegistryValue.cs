using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    /// <summary>
    /// One registry value a package writes. All attributes are strings, null when absent.
    /// </summary>
    public class XmlRegistryValue
    {
        [XmlAttribute("Bedingung")] public string Condition { get; set; }

        [XmlAttribute("Root")] public string Root { get; set; }

        [XmlAttribute("Key")] public string Key { get; set; }

        [XmlAttribute("Name")] public string Name { get; set; }

        [XmlAttribute("Typ")] public string Type { get; set; }

        [XmlAttribute("Wert")] public string Value { get; set; }

        [XmlAttribute("Permanent")] public string Permanent { get; set; }
    }
}
