/*
 * Maps one component a package requires: its source path, install parameter, display name and an
 * optional condition, each taken from an attribute.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlNeededFile
    {
        [XmlAttribute("Bedingung")] public string Condition { get; set; }

        [XmlAttribute("Anzeigename")]
        public string DisplayName { get; set; }

        [XmlAttribute("Parameter")] public string Parameter { get; set; }

        [XmlAttribute("QuellPfad")] public string SourcePath { get; set; }
    }
}
