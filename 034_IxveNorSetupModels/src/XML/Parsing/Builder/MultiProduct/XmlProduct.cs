/*
 * Serves as the root object for a product document whose root element is Produkt. XmlSerializer
 * fills Definition and FileCollection from single child elements. It fills the three lists from
 * wrapper elements, and each repeated item element inside a wrapper becomes one list entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using IxveNor.Setup.Models.XML.Parsing.Builder;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct
{
    [XmlRoot("Produkt")]
    public class XmlProduct
    {
        [XmlElement("Definition")]
        public XmlProductDefinition Definition { get; set; }
        [XmlArray("Variablen")] [XmlArrayItem("Variable")]
        public List<XmlVariable> Variables { get; set; }
        [XmlArray("SetupEinstellungen")][XmlArrayItem("SetupEinstellung")]
        public List<XmlSetupSettings> SetupSetting { get; set; }
        [XmlElement("Dateisammlung")]
        public XmlFileCollections FileCollection { get; set; }
        [XmlArray("BenötigteKomponenten")][XmlArrayItem("Komponente")]
        public List<XmlNeededFile> NeededFiles { get; set; }
    }
}
