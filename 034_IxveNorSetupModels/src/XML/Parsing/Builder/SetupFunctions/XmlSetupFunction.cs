/*
 * Common base of the setup function entries. It holds six shared attributes (BeiInstallation,
 * BeiDeinstallation, Davor, Danach, AmBeginn, AmEnde), each as an unparsed string that is null
 * when the attribute is absent. A list of this type holds any of the derived function classes.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{

    /// <summary>
    /// XmlInclude registers the twelve derived function types, so a serializer built for this base
    /// type can read and write them; a new derived type must be added here and as an XmlArrayItem
    /// in XmlSetupSetting.
    /// </summary>
    [XmlInclude(typeof(XmlCopySqlServerProtocoll))]
    [XmlInclude(typeof(XmlSetDirectoryAccessRights))]
    [XmlInclude(typeof(XmlUnregisterDll))]
    [XmlInclude(typeof(XmlRemoveFile))]
    [XmlInclude(typeof(XmlRemoveDirectory))]
    [XmlInclude(typeof(XmlExecuteFile))]
    [XmlInclude(typeof(XmlCheckStandardXmlVersion))]
    [XmlInclude(typeof(XmlRegisterAssembly))]
    [XmlInclude(typeof(XmlRegistrerDll))]
    [XmlInclude(typeof(XmlWindowsService))]
    [XmlInclude(typeof(XmlMoveFile))]
    [XmlInclude(typeof(XmlExecuteCheck))]
    public class XmlSetupFunction
    {
        [XmlAttribute("BeiInstallation")]
        public string AtInstallation { get; set; }

        [XmlAttribute("BeiDeinstallation")]
        public string AtUninstallation { get; set; }

        [XmlAttribute("Davor")]
        public string Before { get; set; }

        [XmlAttribute("Danach")]
        public string After { get; set; }

        [XmlAttribute("AmBeginn")]
        public string AtStart { get; set; }

        [XmlAttribute("AmEnde")]
        public string AtEnd { get; set; }
    }
}
