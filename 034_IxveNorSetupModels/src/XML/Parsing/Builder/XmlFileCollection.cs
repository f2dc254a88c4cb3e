/*
 * Groups a package's contents: the Dateien element with its files and merge mode, plus wrapped
 * lists of INI entries, shortcuts and registry values, each item under its own singular element
 * name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlFileCollection
    {
        [XmlElement("Dateien")] public XmlFiles FilesElement { get; set; }

        [XmlArray("IniFiles")]
        [XmlArrayItem("IniFile")]
        public List<XmlIniFile> IniFiles { get; set; }

        [XmlArray("Shortcuts")]
        [XmlArrayItem("Shortcut")]
        public List<XmlShortcut> Shortcuts { get; set; }

        [XmlArray("RegistryValues")]
        [XmlArrayItem("RegistryValue")]
        public List<XmlRegistryValue> RegistryKeys { get; set; }
    }
}
