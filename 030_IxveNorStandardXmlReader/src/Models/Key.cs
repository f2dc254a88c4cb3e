/*
 * Lists the key field names, each written as a Feldname element, with a key length that
 * XmlSerializer omits when it is zero.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class Key
    {
        [XmlArrayItem("Feldname")]
        public List<string> KeyFeldnamen { get; set; }

        [DefaultValue(0)]
        public int KeyLen { get; set; }
    }
}
