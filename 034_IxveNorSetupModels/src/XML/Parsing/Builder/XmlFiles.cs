/*
 * Holds the Datei entries found directly under Dateien, plus the MergeMode attribute kept as raw
 * text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlFiles
    {
        [XmlAttribute("MergeMode")]
        public string MergeMode { get; set; }

        [XmlElement("Datei")] public List<XmlFile> Files { get; set; }
    }
}
