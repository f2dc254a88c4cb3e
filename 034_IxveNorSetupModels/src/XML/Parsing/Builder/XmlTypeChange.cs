/*
 * Maps one type change from the attributes Von and Auf to the strings From and To.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlTypeChange
    {
        [XmlAttribute("Von")]
        public string From { get; set; }
        [XmlAttribute("Auf")]
        public string To { get; set; }
    }
}
