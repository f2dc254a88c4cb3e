/*
 * Pairs a string Wert with an int Position attribute; a missing Position reads as 0.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlValueAndPositionElement
    {
        [XmlAttribute("Position")]
        public int Position { get; set; }

        [XmlAttribute("Wert")]
        public string Value { get; set; }
    }
}
