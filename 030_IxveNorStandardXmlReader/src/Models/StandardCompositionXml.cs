/*
 * Maps the DBSchema document's composition section to a set of Komposition entries. Each one names
 * its ORM and API models and gathers fields from views and tables, sub-models and the
 * AlleFelderImportierenAus table names. FeldAusTabelle and FeldAusSicht share the field data of
 * FeldImport and add their source name. Optional lists and flags use Specified properties, so
 * XmlSerializer writes them only when they carry content.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    [XmlRoot(ElementName = "DBSchema", Namespace = "http://www.ixvenor.de")]
    public class StandardCompositionXml
    {
        [XmlArray("Kompositionen"), XmlArrayItem("Komposition")]
        public Komposition[] Kompositionen { get; set; }

        [DebuggerDisplay("{ApiName,nq}")]
        public class Komposition
        {
            public string OrmName { get; set; }

            public string ApiName { get; set; }

            public string ApiBeschreibung { get; set; }

            public bool IsBijection { get; set; }
            /// <summary>
            /// Writing IsBijection follows its value: true is written, false is left out, and
            /// reading a missing element leaves it false. ErzeugeMapper and ErzeugeOrmModel follow
            /// the same rule.
            /// </summary>
            public bool IsBijectionSpecified => IsBijection;

            public bool ErzeugeMapper { get; set; }

            public bool ErzeugeMapperSpecified => ErzeugeMapper;

            public bool ErzeugeOrmModel { get; set; }

            public bool ErzeugeOrmModelSpecified => ErzeugeOrmModel;

            /// <summary>
            /// Has no Specified partner, so it is written even when false.
            /// </summary>
            public bool HatExtrafelderDictionary { get; set; }

            public string IdentityTable { get; set; }

            public string Kommentar { get; set; }

            [XmlArray("FelderAusSichten"), XmlArrayItem("FeldAusSicht")]
            public List<FeldAusSicht> FelderAusSichten { get; set; }

            public bool FelderAusSichtenSpecified => FelderAusSichten?.Count > 0;

            [XmlArray("FelderAusTabellen"), XmlArrayItem("FeldAusTabelle")]
            public List<FeldAusTabelle> FelderAusTabellen { get; set; }

            public bool FelderAusTabellenSpecified => FelderAusTabellen?.Count > 0;

            [XmlArray("UnterModelle"), XmlArrayItem("UnterModell")]
            public List<UnterModell> UnterModelle { get; set; }

            public bool UnterModelleSpecified => UnterModelle?.Count > 0;

            [XmlArray("AlleFelderImportierenAus"), XmlArrayItem("TabellenName")]
            public List<string> AlleFelderImportierenAus { get; set; }

            public bool AlleFelderImportierenAusSpecified => AlleFelderImportierenAus?.Count > 0;

            /// <summary>
            /// MemberwiseClone copies the scalar and string properties. The three field lists are
            /// then rebuilt as new lists holding the same item objects. Adding or removing items in
            /// the copy leaves the original's lists alone, while editing an item shows in both.
            /// </summary>
            public Komposition Clone()
            {
                Komposition copy = (Komposition)MemberwiseClone();
                copy.FelderAusTabellen = new List<FeldAusTabelle>();
                // A null source list becomes an empty list in the copy; its Specified property
                // stays false, so the XML output is the same.
                foreach (FeldAusTabelle feld in FelderAusTabellen ?? new List<FeldAusTabelle>())
                {
                    copy.FelderAusTabellen.Add(feld);
                }

                copy.FelderAusSichten = new List<FeldAusSicht>();
                foreach (FeldAusSicht feld in FelderAusSichten ?? new List<FeldAusSicht>())
                {
                    copy.FelderAusSichten.Add(feld);
                }

                copy.UnterModelle = new List<UnterModell>();
                foreach (UnterModell feld in UnterModelle ?? new List<UnterModell>())
                {
                    copy.UnterModelle.Add(feld);
                }

                return copy;
            }
        }

        /// <summary>
        /// Base for table and view fields, holding the field name, ORM and API aliases, a comment
        /// and a required flag.
        /// </summary>
        [DebuggerDisplay("{FeldName,nq}")]
        public class FeldImport
        {
            public string FeldName { get; set; }

            public string OrmAlias { get; set; }

            public string ApiAlias { get; set; }

            public string Kommentar { get; set; }

            public bool IsRequired { get; set; }

            /// <summary>
            /// XmlIgnore keeps AlleSpalten out of reading and writing, so it stays null after
            /// deserialization unless code sets it.
            /// </summary>
            [XmlIgnore]
            public List<string> AlleSpalten { get; set; }
        }

        public class FeldAusTabelle : FeldImport
        {
            public string TabellenName { get; set; }
        }

        /// <summary>
        /// Adds the view name and column details given in the XML: data type, nullability,
        /// read-only and scalar-function flags and maximum string length.
        /// </summary>
        public class FeldAusSicht : FeldImport
        {
            public string SichtName { get; set; }

            public StandardXmlDatenTyp FeldDatenTyp { get; set; }

            public bool? IsNullable { get; set; }

            /// <summary>
            /// IsNullable is written only when it is true; both null and false leave the element
            /// out.
            /// </summary>
            public bool IsNullableSpecified => IsNullable != null && IsNullable != false;

            public bool? IsReadOnly { get; set; }

            /// <summary>
            /// Inverted compared with its neighbours: IsReadOnly is written only when it holds
            /// false, while null or true leaves it out.
            /// </summary>
            public bool IsReadOnlySpecified => IsReadOnly.HasValue && !IsReadOnly.Value;

            public bool? IsScalarFunction { get; set; }

            public bool IsScalarFunctionSpecified => IsScalarFunction != null && IsScalarFunction != false;

            public int? MaxStringLength { get; set; }

            /// <summary>
            /// Written whenever a value is present, including 0.
            /// </summary>
            public bool MaxStringLengthSpecified => MaxStringLength.HasValue;
        }

        /// <summary>
        /// Links a composition to another model by ModellName, with its API and ORM member names
        /// and an IsList flag that is always written.
        /// </summary>
        [DebuggerDisplay("{MemberName,nq}")]
        public class UnterModell
        {
            public string ModellName { get; set; }

            public string ApiMemberName { get; set; }

            public string OrmMemberName { get; set; }

            public bool IsList { get; set; }
        }
    }
}
