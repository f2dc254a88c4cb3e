/*
 * Holds a package's kind, type, version, internal version and suite registry key as element texts,
 * plus a wrapped Typwechsel list of type changes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlPackageDefinition
    {
        [XmlElement("Art")] public string KindOf { get; set; }

        [XmlElement("Typ")] public string Type { get; set; }

        [XmlElement("Version")]
        public string Version { get; set; }

        [XmlElement("InterneVersion")]
        public string InternVersion { get; set; }

        [XmlElement("SuiteKeyName")]
        public string RegistryKeyName { get; set; }

        [XmlArray("Typwechsel")]
        [XmlArrayItem("Wechsel")]
        public List<XmlTypeChange> TypeChange { get; set; }

        /// <summary>
        /// The serializer ignores this, so it is false after reading unless code sets it.
        /// </summary>
        [XmlIgnore] public bool MultiFunktionsland { get; set; }
    }
}
