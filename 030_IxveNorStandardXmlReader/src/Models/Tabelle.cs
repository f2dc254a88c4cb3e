/*
 * Describes one table: name, description, regular and extra fields, indexes, foreign keys, and the
 * View, ViewIDFeld and AlterName strings. Felder and Extrafelder start as empty containers, and
 * every collection is written only when it holds items.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("{Name,nq}")]
    public class Tabelle
    {
        public string Name { get; set; }

        public string Beschreibung { get; set; }

        /// <summary>
        /// Felder starts as an empty container, so a table read without a Felder element still has
        /// a non-null value. The ?. chain also covers Items being null.
        /// </summary>
        public bool FelderSpecified => Felder?.Items?.Count > 0;

        public Felder Felder { get; set; } = new Felder();

        public bool ExtrafelderSpecified => Extrafelder?.Items?.Count > 0;

        public Felder Extrafelder { get; set; } = new Felder();

        /// <summary>
        /// Unlike Felder, Indizes has no initial value and stays null when the XML lacks it.
        /// </summary>
        public Indizes Indizes { get; set; }

        public bool IndizesSpecified => Indizes?.Count > 0;

        public List<Fremdschluessel> FremdschluesselList { get; set; }

        public bool FremdschluesselListSpecified => FremdschluesselList?.Count > 0;

        public string View { get; set; }

        public string ViewIDFeld { get; set; }

        public string AlterName { get; set; }
    }
}
