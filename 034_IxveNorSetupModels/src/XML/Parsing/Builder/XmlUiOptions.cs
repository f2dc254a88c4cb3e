/*
 * Binds the UI option block. Each option is its own child element, and its Wert attribute, read
 * through XmlValueElement, holds the value as a string alongside the inherited
 * XmlVariantLocalization data. A missing element leaves its property null, so readers must check
 * for null before using Value.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlUiOptions
    {

        [XmlElement("BuildnummerAnzeigen")]
        public XmlValueElement ShowBuildNumber { get; set; }
        [XmlElement("DbcheckerStartbar")]
        public XmlValueElement CanStartDbChecker { get; set; }
        [XmlElement("ServerEinplatzWaehlbar")]
        public XmlValueElement WorkplaceInstallationIsPossible { get; set; }
        [XmlElement("ServerInstallation")]
        public XmlValueElement StandardIsServerInstallation { get; set; }
        [XmlElement("ZusatzOptionenWaehlbar")]
        public XmlValueElement ExtraOptionsAreAvailable { get; set; }
        /// <summary>
        /// Unlike the OffeneProzessePruefen attribute on XmlSetupSetting, this option is a child
        /// element whose value sits in its own Wert attribute.
        /// </summary>
        [XmlElement("OffeneProzessePruefen")]
        public XmlValueElement CheckOpenProcesses { get; set; }
        [XmlElement("KopiereSetupExeBeiServerinstallation")]
        public XmlValueElement CopySetupAfterInstallation { get; set; }
        [XmlElement("IstUnabhaengigesSetup")]
        public XmlValueElement IsIndependentSetup { get; set; }
        [XmlElement("IstEinzelInstallation")]
        public XmlValueElement IsSingleInstanceInstallation { get; set; }
        [XmlElement("EinzelInstallationsName")]
        public XmlValueElement SingleInstanceName { get; set; }
        [XmlElement("Installationsordner")]
        public XmlValueElement InstallationPath { get; set; }
        [XmlElement("KompatibleSetupVersion")]
        public XmlValueElement CompatibleSetupVersion { get; set; }
        [XmlElement("UnterstuetzteElsterVersion")]
        public XmlValueElement SupportedElsterVersion { get; set; }
    }
}
