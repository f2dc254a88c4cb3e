/*
 * Describes a delete step and an update step through two flags, omitted from the XML when false,
 * and three arrays of SQL fragments. Each array sits in its own wrapper element whose SQLPartZeile
 * children each become one SqlPart.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class MandantenkopieSql
    {
        [DefaultValue(false)]
        public bool LoeschenAktiv { get; set; }

        [DefaultValue(false)]
        public bool AktualisierenAktiv { get; set; }

        [XmlArray("LoeschenWhere"), XmlArrayItem("SQLPartZeile")]
        public SqlPart[] LoeschenWhere { get; set; }

        [XmlArray("AktualisierenSet"), XmlArrayItem("SQLPartZeile")]
        public SqlPart[] AktualisierenSet { get; set; }

        [XmlArray("AktualisierenWhere"), XmlArrayItem("SQLPartZeile")]
        public SqlPart[] AktualisierenWhere { get; set; }
    }
}
