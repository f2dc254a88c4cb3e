/*
 * Describes a field by name and API name, with internal description lines read as
 * BeschreibungZeile elements under BeschreibungIntern, and a Feldwerte string.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("{Name,nq}")]
    public class StandardInfoFeld
    {
        public string Name { get; set; }

        public string ApiName { get; set; }

        [XmlArray("BeschreibungIntern")]
        [XmlArrayItem("BeschreibungZeile")]
        public StandardInfoBeschreibungZeile[] BeschreibungIntern { get; set; }

        public string Feldwerte { get; set; }
    }
}
