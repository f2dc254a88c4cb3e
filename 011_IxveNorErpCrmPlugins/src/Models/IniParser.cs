/*
 * Looks up one INI value with FileIniDataParser and reads the whole file on every call. It returns
 * false with a null value when the file, section or key is missing.
 */
using System;
using System.IO;
using IniParser;
using IniParser.Model;
using IxveNor.Erp.Crm.Plugins.Interfaces;

namespace IxveNor.Erp.Crm.Plugins.Models
{
    public class IniParser : IIniParser
    {
        public bool TryGetKeyInSection(string iniFilePath, string section, string key, out string value)
        {
            value = null;

            if (!File.Exists(iniFilePath))
            {
                return false;
            }

            var parser = new FileIniDataParser();
            IniData data = parser.ReadFile(iniFilePath);

            if (!data.Sections.ContainsSection(section))
            {
                return false;
            }

            if (!data[section].ContainsKey(key))
            {
                return false;
            }

            // Trim drops every leading and trailing double quote, so a stored "abc" yields abc.
            value = data[section][key].Trim('"');
            return true;
        }
    }
}
