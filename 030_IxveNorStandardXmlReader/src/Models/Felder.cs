/*
 * XmlElement writes each Feld as a repeated sibling element; the list starts empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class Felder
    {
        [XmlElement("Feld")]
        public List<Feld> Items { get; set; } = new List<Feld>();
    }
}
