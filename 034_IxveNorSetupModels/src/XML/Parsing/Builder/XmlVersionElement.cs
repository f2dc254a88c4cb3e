/*
 * Reads Major, Minor and Build from attributes as strings, so comparing versions needs parsing
 * first, and any missing part stays null.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlVersionElement
    {
        [XmlAttribute("Major")]
        public string Major { get; set; }
        [XmlAttribute("Minor")]
        public string Minor { get; set; }
        [XmlAttribute("Build")]
        public string Build { get; set; }
    }
}
