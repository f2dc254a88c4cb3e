/*
 * Contract for reading a single key from one section of an INI file.
 */
namespace IxveNor.Erp.Crm.Plugins.Interfaces
{
    public interface IIniParser
    {
        bool TryGetKeyInSection(string iniFilePath, string section, string key, out string value);
    }
}
