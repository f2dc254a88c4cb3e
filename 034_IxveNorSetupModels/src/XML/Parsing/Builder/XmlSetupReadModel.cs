/*
 * Reads the root XmlSetup document. Setup name and registry key come from attributes. UI options,
 * Windows requirements, database, required files, actions, variants, language versions, product
 * groups, dialogs and brandings come from child elements. Most lists sit in a wrapper element with
 * singular item names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    [XmlRoot("XmlSetup")]
    public class XmlSetupReadModel
    {
        [XmlAttribute("Name")] public string Name { get; set; }

        [XmlAttribute("SetupName")] public string SetupName { get; set; }

        [XmlAttribute("RegistryKeyName")] public string RegistryKeyName { get; set; }

        [XmlElement("UiOptionen")] public XmlUiOptions UiOptions { get; set; }

        [XmlElement("Windows")] public XmlWindows WindowsVersion { get; set; }

        [XmlElement("Datenbank")] public XmlDatabase Database { get; set; }

        [XmlArray("BenötigteDateien")]
        [XmlArrayItem("Datei")]
        public List<XmlSetupFile> NeededFiles { get; set; }

        [XmlArray("Aktionen")]
        [XmlArrayItem("Aktion")]

        public List<XmlAction> Actions { get; set; }

        [XmlArray("Varianten")]
        [XmlArrayItem("Variante")]

        public List<XmlSetupVariant> Variants { get; set; }

        [XmlArray("Funktionslaender")]
        [XmlArrayItem("Funktionsland")]
        public List<XmlLanguageVersion> LanguageVersions { get; set; }

        /// <summary>
        /// Sprachversionen is read into its own list, separate from Funktionslaender, using the
        /// same item type, so a document may carry either, both or neither.
        /// </summary>
        [XmlArray("Sprachversionen")]
        [XmlArrayItem("Sprachversion")]
        public List<XmlLanguageVersion> LanguageVersions_Obsolete { get; set; }

        /// <summary>
        /// Because this uses XmlElement with no wrapper, each Produkte element directly under the
        /// root becomes one XmlSetupProducts entry, and several named groups can appear side by
        /// side.
        /// </summary>
        [XmlElement("Produkte")] public List<XmlSetupProducts> Products { get; set; }

        [XmlArray("Dialoge")]
        [XmlArrayItem("Dialog")]
        public List<XmlDialog> Dialogs { get; set; }

        [XmlArray("Brandings")]
        [XmlArrayItem("Branding")]
        public List<XmlBranding> Brandings { get; set; }
    }
}
