/*
 * Describes one INI value to write: target directory, file name, section, key and value, plus an
 * optional condition and an Overwrite flag, all as raw attribute strings.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlIniFile
    {
        [XmlAttribute("Bedingung")] public string Condition { get; set; }

        [XmlAttribute("Dateiname")] public string Filename { get; set; }

        [XmlAttribute("Key")] public string Key { get; set; }

        [XmlAttribute("Overwrite")] public string Overwrite { get; set; }

        [XmlAttribute("Sektion")] public string Section { get; set; }

        [XmlAttribute("Wert")] public string Value { get; set; }

        [XmlAttribute("Zielverzeichnis")] public string TargetDirectory { get; set; }
    }
}
