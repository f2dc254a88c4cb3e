/*
 * Maps a file the setup needs, given by its source path and its target directory.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlSetupFile
    {
        [XmlAttribute("Quellpfad")] public string Path { get; set; }

        [XmlAttribute("Zielverzeichnis")]
        public string ExtractDirInRequired { get; set; }
    }
}
