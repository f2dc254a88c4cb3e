/*
 * Holds a Typ, read and written as an XML attribute rather than an element, plus two string
 * values.
 */
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class Inspiz
    {
        [XmlAttribute("Typ")]
        public string Typ { get; set; }

        public string Wert1 { get; set; }

        public string Wert2 { get; set; }
    }
}
