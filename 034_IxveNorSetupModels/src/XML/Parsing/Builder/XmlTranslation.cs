/*
 * Holds display names and descriptions as key/value lists. Both are XmlIgnore, so XmlSerializer
 * neither reads nor writes them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlTranslation
    {
        [XmlIgnore]
        public List<KeyValuePair> DisplayNames { get; set; }
        [XmlIgnore]
        public List<KeyValuePair> Descriptions { get; set; }
    }
}
