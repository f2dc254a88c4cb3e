/*
 * Names a table and lists its described fields, each as a Feld element inside a Felder wrapper.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("{Name,nq}")]
    public class StandardInfoTabelle
    {
        public string Name { get; set; }

        [XmlArray("Felder")]
        [XmlArrayItem("Feld")]
        public StandardInfoFeld[] Felder { get; set; }
    }
}
