/*
 * Groups a product's file-related lists for XmlSerializer. Because each list uses XmlElement, it
 * binds to repeated sibling elements with the given name and has no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct
{
    public class XmlFileCollections
    {
        [XmlElement("Dateien")]
        public List<XmlProductFiles> FilesElement { get; set; }
        [XmlElement("IniFiles")]
        public List<XmlProductIniFiles> IniFiles { get; set; }
        [XmlElement("Shortcuts")]
        public List<XmlProductShortcuts> Shortcuts { get; set; }
        [XmlElement("RegistryValues")]
        public List<XmlProductRegistryValue> RegistryKeys { get; set; }

    }
}
