/*
 * Model of one blobkey entry as XmlSerializer reads and writes it: name and descriptions, the main
 * table it belongs to, join and view settings, the database it lives in, the program names it
 * applies to, SQL options, suggestion-list fields and related tables. The bool properties ending
 * in Specified follow the XmlSerializer convention and decide whether the matching list is
 * written, so empty lists are left out of the output. ProgrammEnums is not stored; it is rebuilt
 * from Programmnamen on each access. GetDatabaseTypes combines Datenbank with those program enums.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using IxveNor.Abstractions;
using IxveNor.StandardXmlReader.Helper;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("{Name,nq}")]
    public class Blobkey
    {
        public string Name { get; set; }
        public string Bezeichnung { get; set; }
        public string ApiBezeichnung { get; set; }
        public string Beschreibung { get; set; }

        public string Tabelle { get; set; }
        public string UniqueTable { get; set; }
        public string JoinTable { get; set; }
        public string JoinFieldName { get; set; }

        /// <summary>
        /// DefaultValue makes XmlSerializer omit the element when the value equals the default,
        /// here false for IsView and 0 for IconIndex.
        /// </summary>
        [DefaultValue(false)] public bool IsView { get; set; }

        public string ViewIdFeld { get; set; }

        public StandardXmlDatenbank Datenbank { get; set; }

        /// <summary>
        /// XmlIgnore keeps this out of the XML, and each read converts Programmnamen again, so
        /// changes to the name list show up at once.
        /// </summary>
        [XmlIgnore]
        public List<StandardXmlProgramm> ProgrammEnums => StandardXmlProgramCollector.GetPrograms(Programmnamen);

        [XmlArrayItem("Programmname")]
        public List<string> Programmnamen { get; set; }

        public bool ProgrammnamenSpecified => Programmnamen?.Count > 0;

        public OptionenSql OptionenSQL { get; set; }

        public string Icon { get; set; }

        [XmlElement("SQLParts")]
        public SqlParts SqlParts { get; set; }

        /// <summary>
        /// Constant false, so SqlParts is never written on serialization, even when it is set.
        /// </summary>
        public bool SqlPartsSpecified => false;

        [XmlElement("VorschlagslisteFeld")]
        public List<VorschlagslisteFeld> VorschlagslisteFeld { get; set; }

        public bool VorschlagslisteFeldSpecified => VorschlagslisteFeld?.Count > 0;

        public Mandantenkopie Mandantenkopie { get; set; }

        public string OrmGuidZeile { get; set; }
        public string OrmGuidZeileLesend { get; set; }
        public string OrmGuidTabelle { get; set; }

        [DefaultValue(0)] public int IconIndex { get; set; }

        public List<WeitereTabellen> WeitereTabellen { get; set; }

        public bool WeitereTabellenSpecified => WeitereTabellen?.Count > 0;
    }

    /// <summary>
    /// The database types come from both the blobkey's Datenbank and the programs it is listed for.
    /// </summary>
    public static class BlobkeyExtension
    {
        public static HashSet<DatabaseType> GetDatabaseTypes(this Blobkey blobkey)
            => DatenbankenTypCollector.DatenbanktypenAusProgrammname(blobkey.Datenbank, blobkey.ProgrammEnums);
    }
}
