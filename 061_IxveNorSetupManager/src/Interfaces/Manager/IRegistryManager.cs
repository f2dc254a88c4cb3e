/*
 * Declares registry access for the setup: reading typed values, opening keys by hive, writing and
 * deleting values addressed by a root given as text, and keeping installation-instance and
 * uninstaller entries.
 */
using Microsoft.Win32;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    public interface IRegistryManager
    {
        IEnumerable<InstallationRegistryKey> GetInstallationRegistryKeys(string registryKeyName);
        /// <summary>
        /// When a caller omits defaultValue, it is default(T), for example null for strings and 0
        /// for int.
        /// </summary>
        T GetKeyValue<T>(RegistryHive hive, string keyPath, string valueName, T defaultValue = default);
        T GetKeyValue<T>(RegistryKey registrationKey, string valueName);
        RegistryKey OpenKey(RegistryHive hive, string key);
        /// <summary>
        /// WriteKey and DeleteKey also take their root as a string rather than a RegistryHive.
        /// </summary>
        RegistryHive RootStringToHive(string root);
        IEnumerable<string> GetSqlInstanceNames();
        string GetSystemLocale();
        Task<RegistryKeyResult> WriteKey(string root, string key, string name, string type, string value);
        Task<int> WriteNewInstallationRegistryKey(string registryKeyName, IComparablePath installationPath);
        System.Version GetUninstallerVersion();
        Task<bool> WriteUninstallerInformations(IComparablePath uninstallerPath, System.Version version, string publisher, string infoUrl);
        Task<bool> DeleteUninstallerInformations();
        Task<RegistryKeyResult> DeleteKey(string root, string key, string name);
        Task<bool> RemoveInstallationRegistryKey(string registryKeyName, string instanceNumber);
    }
}
