/*
 * Maps a product installed apart from this setup: its install path, uninstall flag, installed-when
 * condition and installed version, plus a registry key taken from the SuiteName attribute.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlIndependentProduct
    {
        [XmlAttribute("Deinstallierbar")]
        public string CanBeUninstalled { get; set; }

        [XmlAttribute("Installationspfad")]
        public string Path { get; set; }

        [XmlAttribute("InstalliertWenn")]
        public string InstalledCondition { get; set; }

        [XmlAttribute("InstallierteVersion")]
        public string InstalledVersion { get; set; }

        [XmlAttribute("SuiteName")]
        public string RegistryKey { get; set; }
    }
}
