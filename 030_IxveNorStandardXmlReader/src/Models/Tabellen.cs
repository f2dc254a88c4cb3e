/*
 * Wraps the table list, which starts empty. XmlElement writes each table as a Tabelle element
 * straight inside the parent.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class Tabellen
    {
        [XmlElement("Tabelle")]
        public List<Tabelle> Items { get; set; } = new List<Tabelle>();
    }
}
