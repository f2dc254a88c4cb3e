/*
 * Describes one Datei entry of a package's file list. It holds the source and target path, an
 * optional condition, a regex for picking files by name, and flags for subfolders, versioning,
 * read-only, permanence and skipping. All flags are attributes kept as raw strings, with no
 * conversion to booleans at this level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlFile
    {
        [XmlAttribute("Bedingung")] public string Condition { get; set; }

        [XmlAttribute("DateinamenRegex")]
        public string FileNameRegex { get; set; }

        [XmlAttribute("ErhalteUnterverzeichnisse")]
        public string KeepSubdirectories { get; set; }

        [XmlAttribute("ExcludeExtensions")]
        public string ExcludeExtensions { get; set; }

        [XmlAttribute("InstalliereMitVersionierung")]
        public string InstallWithVersioning { get; set; }

        [XmlAttribute("IgnoriereDateiWennBereitsIn")]
        public string IgnoreWhenAlreadyInAnotherPackageWithName { get; set; }

        [XmlAttribute("IstStartbarAusUi")] public string CanBeStartedAtInstallationEnd { get; set; }

        [XmlAttribute("MussInstalliertWerden")]
        public string CanBeSkippedAtInstallation { get; set; }

        [XmlAttribute("Name")]
        public string TargetFileName { get; set; }

        [XmlAttribute("NurLesen")]
        public string SetReadOnly { get; set; }

        [XmlAttribute("Permanent")]
        public string Permanent { get; set; }

        [XmlAttribute("QuellPfad")] public string SourcePath { get; set; }

        [XmlAttribute("ZielPfad")] public string TargetPath { get; set; }

        /// <summary>
        /// Unlike the SetupFunktionen array on XmlExternPackage, these function elements sit
        /// directly inside the Datei element with no wrapper. The element name picks the
        /// XmlSetupFunction subclass, and the names and types match that array's list entry for
        /// entry.
        /// </summary>
        [XmlElement("SqlServerProtokollKopieren", typeof(XmlCopySqlServerProtocoll))]
        [XmlElement("DatenOrdnerZugriffsrechteAnpassen", typeof(XmlSetDirectoryAccessRights))]
        [XmlElement("DeregistriereDll", typeof(XmlUnregisterDll))]
        [XmlElement("EntferneDatei", typeof(XmlRemoveFile))]
        [XmlElement("EntferneOrdner", typeof(XmlRemoveDirectory))]
        [XmlElement("FuehreDateiAus", typeof(XmlExecuteFile))]
        [XmlElement("PruefeXmlVersion", typeof(XmlCheckStandardXmlVersion))]
        [XmlElement("RegistriereAssembly", typeof(XmlRegisterAssembly))]
        [XmlElement("RegistriereDll", typeof(XmlRegistrerDll))]
        [XmlElement("WindowsService", typeof(XmlWindowsService))]
        [XmlElement("VerschiebeDatei", typeof(XmlMoveFile))]
        [XmlElement("FuehrePruefungAus", typeof(XmlExecuteCheck))]
        public List<XmlSetupFunction> SetupFunctions { get; set; }

        /// <summary>
        /// Not read from or written to XML, so it stays null after deserialization unless code
        /// assigns it.
        /// </summary>
        [XmlIgnore] public List<KeyValuePair> DisplayNames { get; set; }
    }
}
