/*
 * XmlElement writes each Blobkey as a repeated sibling element without a wrapper, and the list
 * starts empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class Blobkeys
    {
        [XmlElement("Blobkey")]
        public List<Blobkey> Items { get; set; } = new List<Blobkey>();
    }
}
