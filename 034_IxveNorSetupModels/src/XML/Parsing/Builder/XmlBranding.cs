/*
 * Maps one Branding entry of a setup XML document to an object through XmlSerializer. Identity and
 * install strings come from attributes. Contact, database, translations, advertising, licence
 * texts, icon, logo, colours, help and AI settings come from child elements. Every attribute value
 * stays raw text, and a missing attribute leaves its property null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using IxveNor.Setup.Models.XML.Parsing.Builder.Branding;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlBranding
    {
        [XmlAttribute("Name")] public string Name { get; set; }

        [XmlAttribute("Firmenname")] public string CompanyName { get; set; }

        [XmlAttribute("LangerFirmenname")] public string FullCompanyName { get; set; }

        [XmlAttribute("Funktionsland")] public string Language { get; set; }

        [XmlAttribute("RegistryKeyName")] public string RegistryKey { get; set; }

        [XmlAttribute("Installationsordner")] public string InstallationPath { get; set; }

        [XmlAttribute("SetupName")] public string SetupName { get; set; }

        [XmlAttribute("SetupNameZusatz")] public string SetupNameAddition { get; set; }

        [XmlElement("Kontakt")] public XmlContact Contact { get; set; }

        /// <summary>
        /// Uses the same XmlDatabase type as the Datenbank element on the root setup model.
        /// </summary>
        [XmlElement("Datenbank")] public XmlDatabase Database { get; set; }

        /// <summary>
        /// Product translations sit inside one Übersetzungen wrapper element, with each entry as a
        /// Produkt child, unlike the single child elements around it.
        /// </summary>
        [XmlArray("Übersetzungen")]
        [XmlArrayItem("Produkt")]
        public List<XmlNamedProductTranslation> ProductTranslations { get; set; }

        [XmlElement("Werbung")] public XmlAdvertisment Advertisment { get; set; }

        [XmlElement("Lizenztexte")] public XmlSetupLicenceText LicenceTexts { get; set; }

        [XmlElement("Icon")] public XmlSetupIcon SetupIcon { get; set; }

        [XmlElement("Logo")] public XmlSetupLogo SetupLogo { get; set; }

        [XmlElement("Farben")] public XmlSetupColors Colors { get; set; }

        [XmlElement("Hilfe")] public XmlHelpUrl Help { get; set; }

        [XmlElement("KI")] public XmlAi Ai { get; set; }
    }
}
