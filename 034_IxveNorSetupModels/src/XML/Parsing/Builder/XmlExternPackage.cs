/*
 * Describes an external file that the setup handles as a package of its own. It holds where the
 * file comes from, the condition and command for running it, how it shows in the setup UI, and its
 * required components, variables and setup functions. Most settings are XmlValueElement children
 * rather than plain attributes. The download block, the visibility entry with its position, and
 * the function list use their own types.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;
using IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    [XmlRoot("ExterneDatei")]
    public class XmlExternPackage
    {
        [XmlElement("Quellpfad")] public XmlValueElement SourcePath { get; set; }

        [XmlElement("Bedingung")] public XmlValueElement Condition { get; set; }

        [XmlElement("Installationsbefehl")] public XmlValueElement Parameter { get; set; }

        [XmlElement("Anzeigename")]
        public XmlValueElement DisplayName { get; set; }

        [XmlElement("Download")] public XmlDownloadPackage Download { get; set; }

        [XmlElement("Icon")] public XmlValueElement Icon { get; set; }

        [XmlElement("SichtbarInSetup")] public XmlValueAndPositionElement VisibleInUi { get; set; }

        [XmlElement("ImmerInstallieren")]
        public XmlValueElement ExecuteAlways { get; set; }

        [XmlElement("Nur64Bit")]
        public XmlValueElement OnlyAt64Bit { get; set; }

        [XmlElement("Name")]
        public XmlValueElement Name { get; set; }


        [XmlElement("NotwendigFuerSetup")]
        public XmlValueElement MustBeInstalled { get; set; }

        [XmlElement("LizenzDateiName")]
        public XmlValueElement LicenceFileName { get; set; }

        [XmlArray("BenötigteKomponenten")]
        [XmlArrayItem("BenötigteKomponente")]
        public List<XmlValueElement> NeededFiles { get; set; }

        [XmlArray("Variablen")]
        [XmlArrayItem("Variable")]
        public List<XmlVariable> Variables { get; set; }

        /// <summary>
        /// Each XmlArrayItem binds one element name inside SetupFunktionen to a concrete
        /// XmlSetupFunction subclass, so the element name decides which type is created.
        /// Deserialization skips element names not listed here, and serializing a subclass with no
        /// entry throws. A new setup function therefore needs a line here and in the matching list
        /// on XmlFile.
        /// </summary>
        [XmlArray("SetupFunktionen")]
        [XmlArrayItem("SqlServerProtokollKopieren", typeof(XmlCopySqlServerProtocoll))]
        [XmlArrayItem("DatenOrdnerZugriffsrechteAnpassen", typeof(XmlSetDirectoryAccessRights))]
        [XmlArrayItem("DeregistriereDll", typeof(XmlUnregisterDll))]
        [XmlArrayItem("EntferneDatei", typeof(XmlRemoveFile))]
        [XmlArrayItem("EntferneOrdner", typeof(XmlRemoveDirectory))]
        [XmlArrayItem("FuehreDateiAus", typeof(XmlExecuteFile))]
        [XmlArrayItem("PruefeXmlVersion", typeof(XmlCheckStandardXmlVersion))]
        [XmlArrayItem("RegistriereAssembly", typeof(XmlRegisterAssembly))]
        [XmlArrayItem("RegistriereDll", typeof(XmlRegistrerDll))]
        [XmlArrayItem("WindowsService", typeof(XmlWindowsService))]
        [XmlArrayItem("VerschiebeDatei", typeof(XmlMoveFile))]
        [XmlArrayItem("FuehrePruefungAus", typeof(XmlExecuteCheck))]
        public List<XmlSetupFunction> SetupFunctions { get; set; }

        /// <summary>
        /// With no mapping attribute, XmlSerializer reads this as a wrapper element named
        /// Translations, whose items take the default XML name of XmlProductTranslations.
        /// </summary>
        public List<XmlProductTranslations> Translations { get; set; }

        [XmlElement("Installierbar")]
        public XmlValueElement Installable { get; set; }
    }
}
