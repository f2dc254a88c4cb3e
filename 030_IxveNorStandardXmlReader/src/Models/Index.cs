/*
 * Describes one table index: a name, primary-key, unique and descending flags that XmlSerializer
 * leaves out when false, the key field names, optional include fields and a where clause.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class Index
    {
        public string Name { get; set; }

        [DefaultValue(false)]
        public bool IstPrimaerschluessel { get; set; }

        [DefaultValue(false)]
        public bool IstEindeutig { get; set; }

        [DefaultValue(false)]
        public bool IstAbsteigend { get; set; }

        [XmlArrayItem("Feldname")]
        public List<string> Feldnamen { get; set; }

        [XmlArrayItem("Feldname")]
        public List<string> Include { get; set; }

        /// <summary>
        /// Include is written only when it holds entries; a null list makes the lifted comparison
        /// null &gt; 0 false, so the element is left out.
        /// </summary>
        public bool IncludeSpecified => Include?.Count > 0;

        public string WhereSql { get; set; }

        /// <summary>
        /// Builds new lists for the copy, so adding or removing field names on the clone leaves the
        /// original alone. Include stays null when the source has none. Feldnamen is expected to be
        /// set, since the list constructor rejects null.
        /// </summary>
        public Index Clone()
        {
            return new Index
            {
                Name = Name,
                IstPrimaerschluessel = IstPrimaerschluessel,
                IstEindeutig = IstEindeutig,
                IstAbsteigend = IstAbsteigend,
                Feldnamen = new List<string>(Feldnamen),
                Include = Include == null ? null : new List<string>(Include),
                WhereSql = WhereSql
            };
        }
    }
}
