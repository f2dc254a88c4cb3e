/*
 * Collects per-table SQL options: key, key lookup, tree and filter settings, a row of boolean
 * switches and a list of field range pairs. Each switch carries DefaultValue(false), so
 * XmlSerializer writes it only when set.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IxveNor.StandardXmlReader.Models
{
    public class OptionenSql
    {
        public Key Key { get; set; }

        public KeyLookup KeyLookup { get; set; }

        public Tree Tree { get; set; }

        public Filter Filter { get; set; }

        /// <summary>
        /// Leaves the Filter element out when Filter is null or has no entries; null &gt; 0
        /// evaluates to false.
        /// </summary>
        public bool FilterSpecified => Filter?.Count > 0;

        [DefaultValue(false)]
        public bool KeyAuto { get; set; }

        [DefaultValue(false)]
        public bool KeySave { get; set; }

        [DefaultValue(false)]
        public bool ListForm { get; set; }

        [DefaultValue(false)]
        public bool Notizen { get; set; }

        [DefaultValue(false)]
        public bool Archiv { get; set; }

        [DefaultValue(false)]
        public bool BusinessEventSystemRelevant { get; set; }

        [DefaultValue(false)]
        public bool JahreswechselUebernahme { get; set; }

        [DefaultValue(false)]
        public bool Extrafelder { get; set; }

        [DefaultValue(false)]
        public bool MemoExtrafelder { get; set; }

        [DefaultValue(false)]
        public bool BerechneteSpalten { get; set; }

        [DefaultValue(false)]
        public bool PermanentFilter { get; set; }

        public List<FeldRangePaar> Range { get; set; }

        /// <summary>
        /// Same rule for Range: a null list or a count of zero keeps the element out of the XML.
        /// </summary>
        public bool RangeSpecified => Range?.Count > 0;
    }
}
