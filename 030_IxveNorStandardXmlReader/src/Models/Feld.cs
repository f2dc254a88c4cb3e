/*
 * Describes one table column as read from the XML: name and API name, data type with length and
 * decimal places, nullability, default value, and optional value set, computed SQL and collation.
 * Properties marked DefaultValue are left out on serialization while they hold that default.
 * StandardXmlExtension.Validate checks the data type and default value of each field in Felder and
 * Extrafelder.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class Feld
    {
        public string Name { get; set; }
        public string ApiName { get; set; }
        public StandardXmlDatenTyp Datentyp { get; set; }
        [DefaultValue(0)] public int Laenge { get; set; }
        [DefaultValue(0)] public int Nachkomma { get; set; }
        [DefaultValue(false)] public bool NullErlaubt { get; set; }
        public string Vorgabewert { get; set; }
        public Inspiz Inspiz { get; set; }
        [DefaultValue(false)] public bool UserDefLocked { get; set; }
        public string AlterName { get; set; }

        public string Feldwerte { get; set; }
        public string BerechnetSQL { get; set; }
        public string Collation { get; set; }

        [XmlArray("BeschreibungHandbuch")]
        [XmlArrayItem("BeschreibungZeile")]
        public StandardInfoBeschreibungZeile[] BeschreibungHandbuch { get; set; }

        /// <summary>
        /// Builds a new Feld from the scalar properties one by one; BeschreibungHandbuch is not
        /// carried over, so the copy has it null.
        /// </summary>
        public Feld Clone()
        {
            return new Feld
            {
                Name = Name,
                ApiName = ApiName,
                Datentyp = Datentyp,
                Laenge = Laenge,
                Nachkomma = Nachkomma,
                NullErlaubt = NullErlaubt,
                Vorgabewert = Vorgabewert,
                Inspiz = Inspiz,
                UserDefLocked = UserDefLocked,
                AlterName = AlterName,
                Feldwerte = Feldwerte,
                BerechnetSQL = BerechnetSQL,
                Collation = Collation
            };
        }
    }
}
