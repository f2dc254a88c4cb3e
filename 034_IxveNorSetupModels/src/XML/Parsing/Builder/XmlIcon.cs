/*
 * Maps an icon's Url, Pfad and HoverPfad attributes, and any missing one leaves its property null.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlIcon
    {
        [XmlAttribute("Url")] public string Url { get; set; }

        [XmlAttribute("Pfad")] public string Path { get; set; }

        [XmlAttribute("HoverPfad")] public string HoverPath { get; set; }
    }
}
