/*
 * Describes one SQL script: a name, a Position attribute, a type number, target databases, program
 * names and nested dependent scripts. Program names are stored as strings and turned into
 * StandardXmlProgramm values on demand.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class SqlSkript
    {
        public string Name { get; set; }

        [XmlAttribute("Position")]
        public int Position { get; set; }

        [DefaultValue(false)]
        public bool ReorgAusfuehrung { get; set; }

        public int SkriptTyp { get; set; }

        [XmlArrayItem("Datenbank")]
        public List<StandardXmlDatenbank> Datenbanken { get; set; }

        /// <summary>
        /// Recomputed through GetPrograms on every access, with unrecognized names becoming
        /// Unknown; XmlIgnore keeps it out of the XML, which holds only Programmnamen.
        /// </summary>
        [XmlIgnore]
        public List<StandardXmlProgramm> ProgrammEnums => StandardXmlProgramCollector.GetPrograms(Programmnamen);

        [XmlArrayItem("Programmname")]
        public List<string> Programmnamen { get; set; }

        /// <summary>
        /// AbhaengigeSkripte starts as an empty SqlSkripte, so the element is written only once it
        /// holds at least one script.
        /// </summary>
        public bool AbhaengigeSkripteSpecified => AbhaengigeSkripte?.Items?.Count > 0;

        public SqlSkripte AbhaengigeSkripte { get; set; } = new SqlSkripte();

        [DefaultValue(false)]
        public bool IsIntern { get; set; }
    }
}
