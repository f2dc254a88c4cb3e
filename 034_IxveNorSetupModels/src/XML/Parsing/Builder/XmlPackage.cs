/*
 * Reads a package document rooted at XmlProduktModel, building on XmlTranslation. Its definition,
 * variables, setup settings, file collection and required components each come from their own
 * child element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    [XmlRoot("XmlProduktModel")]
    public class XmlPackage : XmlTranslation
    {
        [XmlElement("Definition")]
        public XmlPackageDefinition Definition { get; set; }

        [XmlArray("Variablen")]
        [XmlArrayItem("Variable")]
        public List<XmlVariable> Variables { get; set; }

        [XmlElement("SetupEinstellungen")]
        public XmlSetupSetting SetupSetting { get; set; }

        [XmlElement("Dateisammlung")]
        public XmlFileCollection FileCollection { get; set; }

        [XmlArray("BenötigteKomponenten")]
        [XmlArrayItem("Komponente")]
        public List<XmlNeededFile> NeededFiles { get; set; }


        /// <summary>
        /// The serializer ignores both of these, so they stay null after reading until code assigns
        /// them.
        /// </summary>
        [XmlIgnore] public string Localization { get; set; }

        [XmlIgnore] public string Variant { get; set; }
    }
}
