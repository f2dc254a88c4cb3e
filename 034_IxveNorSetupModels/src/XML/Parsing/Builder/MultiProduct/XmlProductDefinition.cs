/*
 * Holds a product's identifying data. Art, InterneVersion and SuiteKeyName are single text
 * elements. Typ, Version and Typwechsel may repeat as siblings, and each occurrence becomes one
 * list item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct
{
    public class XmlProductDefinition
    {
        [XmlElement("Art")]
        public string KindOf { get; set; }
        [XmlElement("Typ")]
        public List<XmlTexts> Types { get; set; }
        [XmlElement("Version")]
        public List<XmlTexts> Versions { get; set; }
        [XmlElement("InterneVersion")]
        public string InternVersion { get; set; }
        [XmlElement("SuiteKeyName")]
        public string RegistryKeyName { get; set; }
        [XmlElement("Typwechsel")]
        public List<XmlProductTypeChange> TypeChange { get; set; }
    }
}
