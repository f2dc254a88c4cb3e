/*
 * Holds one INI entry (directory, file name, action, section, key and value) as plain strings that
 * XmlSerializer writes as XML attributes; Condition stays out of the XML.
 */
using System;
using System.Xml.Serialization;

namespace IxveNor.Setup.Share.Models.Packages
{
    public class IniFile
    {
        /// <summary>
        /// The second argument fills Directory, the fifth fills Key and the sixth fills Value;
        /// Condition stays null.
        /// </summary>
        public IniFile(String name, String ordner, String action, String section, String eintragName,
            String wert)
        {
            Name = name;
            Action = action;
            Section = section;
            Key = eintragName;
            Value = wert;
            Directory = ordner;
        }

        /// <summary>
        /// A null source leaves every property null. Condition is not copied.
        /// </summary>
        public IniFile(IniFile iniFile)
        {
            if (iniFile != null)
            {
                Name = iniFile.Name;
                Directory = iniFile.Directory;
                Action = iniFile.Action;
                Section = iniFile.Section;
                Key = iniFile.Key;
                Value = iniFile.Value;
            }
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild instances.
        /// </summary>
        public IniFile()
        {
        }

        [XmlAttribute()]
        public string Directory { get; set; }
        [XmlAttribute()]
        public string Name { get; set; }
        [XmlAttribute()]
        public string Action { get; set; }
        [XmlAttribute()]
        public string Section { get; set; }
        [XmlAttribute()]
        public string Key { get; set; }
        [XmlAttribute()]
        public string Value { get; set; }

        /// <summary>
        /// Lost on an XML round trip.
        /// </summary>
        [XmlIgnore]
        public string Condition { get; set; }
    }
}
