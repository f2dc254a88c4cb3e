/*
 * Reads and writes the Windows registry for the setup. It keeps installation instance keys under a
 * product key below the company key in HKLM, the uninstaller's entry in the Windows uninstall
 * list, values addressed by short root strings, and a list of SQL Server instance names. Reads
 * open keys read-only through OpenKey and convert values with ConvertValue. Writes open or create
 * keys from a base key of the default view and log any exception, returning a result enum, a
 * number or a bool instead of throwing. Instance keys are numbered, listed and removed under the
 * same InstallationsKey path, so callers must pass the same registry key name to all three.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Manager
{
    /// <summary>
    /// The installations stand under HKLM\SOFTWARE\&lt;CompanyName&gt;\&lt;RegistryKeyName&gt;\&lt;instance
    /// number&gt; with the values Installationspfad and Installationsdatum; the uninstaller stands in
    /// the Windows program list as "&lt;CompanyName&gt; Uninstaller".
    /// </summary>
    public class RegistryManager : IRegistryManager
    {
        /// <summary>
        /// The uninstaller's own entry is the subkey UninstallerKeyName below this key.
        /// </summary>
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// The value names under this key are the instance names that GetSqlInstanceNames returns.
        /// </summary>
        private const string SqlInstanceNames = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
        /// <summary>
        /// Both WriteNewInstallationRegistryKey and GetInstallationRegistryKeys use this format
        /// with the invariant culture. If it changes, dates already stored no longer parse and come
        /// back as DateTime.MinValue.
        /// </summary>
        private const string DateFormat = "dd.MM.yyyy HH:mm:ss";
        /// <summary>
        /// Evaluated once, when the type is initialised, from Branding.CompanyName.
        /// </summary>
        private static readonly string UninstallerKeyName = Branding.CompanyName + " Uninstaller";

        private ILogger Logger { get; }

        public RegistryManager(ILogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// For example, registryKeyName "Client" gives SOFTWARE\&lt;CompanyName&gt;\Client,
        /// relative to HKLM.
        /// </summary>
        private static string InstallationsKey(string registryKeyName) => $@"SOFTWARE\{Branding.CompanyName}\{registryKeyName}";

        /// <summary>
        /// Returns one entry per readable instance subkey, or an empty list when the product key
        /// does not exist.
        /// </summary>
        public IEnumerable<InstallationRegistryKey> GetInstallationRegistryKeys(string registryKeyName)
        {
            var result = new List<InstallationRegistryKey>();
            using (var key = OpenKey(RegistryHive.LocalMachine, InstallationsKey(registryKeyName)))
            {
                if (key == null)
                {
                    return result;
                }

                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    using (var subKey = key.OpenSubKey(subKeyName))
                    {
                        if (subKey == null)
                        {
                            continue;
                        }

                        // The bool result is ignored. When the value is missing or in another
                        // format, date stays DateTime.MinValue and the entry is still added.
                        DateTime.TryParseExact(subKey.GetValue("Installationsdatum")?.ToString(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
                        // Name is the subkey's full registry path, starting with
                        // HKEY_LOCAL_MACHINE. Callers that need the instance number must split off
                        // the last segment.
                        result.Add(new InstallationRegistryKey
                        {
                            Name = subKey.Name,
                            Installationspfad = subKey.GetValue("Installationspfad")?.ToString(),
                            Installationsdatum = date
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gives defaultValue when the key or the value is missing. A value that cannot be
        /// converted to T makes Convert.ChangeType throw, and this method does not catch it.
        /// </summary>
        public T GetKeyValue<T>(RegistryHive hive, string keyPath, string valueName, T defaultValue = default)
        {
            using (var key = OpenKey(hive, keyPath))
            {
                var value = key?.GetValue(valueName);
                return value == null ? defaultValue : ConvertValue<T>(value);
            }
        }

        /// <summary>
        /// A null key or a missing value gives default(T), not a caller-chosen default.
        /// </summary>
        public T GetKeyValue<T>(RegistryKey registrationKey, string valueName)
        {
            var value = registrationKey?.GetValue(valueName);
            return value == null ? default : ConvertValue<T>(value);
        }

        private static T ConvertValue<T>(object value)
        {
            // A value already of type T is returned as is. Otherwise it is converted with the
            // invariant culture, so a stored DWORD 42 read as string gives "42", and a string "1"
            // read as int gives 1.
            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Opens the key for reading; null when it does not exist.
        /// </summary>
        public RegistryKey OpenKey(RegistryHive hive, string key)
        {
            // RegistryView.Default follows the process's bitness. A 32-bit process on 64-bit
            // Windows therefore sees the 32-bit view (WOW6432Node) here.
            return RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(key);
        }

        /// <summary>
        /// Takes the short names (HKLM, HKCU, HKCR, HKCC, HKU, HKPD, HKDD); anything else is
        /// LocalMachine.
        /// </summary>
        public RegistryHive RootStringToHive(string root)
        {
            // The match is case-sensitive: "hkcu" and "HKLM" both fall to the default branch and
            // give LocalMachine.
            switch (root)
            {
                case "HKCU":
                    return RegistryHive.CurrentUser;
                case "HKCR":
                    return RegistryHive.ClassesRoot;
                case "HKCC":
                    return RegistryHive.CurrentConfig;
                case "HKDD":
                    return RegistryHive.DynData;
                case "HKPD":
                    return RegistryHive.PerformanceData;
                case "HKU":
                    return RegistryHive.Users;
                default:
                    return RegistryHive.LocalMachine;
            }
        }

        /// <summary>
        /// The SQL Server instance names of both registry views; a name in both comes twice.
        /// </summary>
        public IEnumerable<string> GetSqlInstanceNames()
        {
            var names = new List<string>();
            // Both views are opened explicitly, whatever the process bitness, so the names of the
            // 64-bit view come first in the result.
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(SqlInstanceNames))
                {
                    if (key != null)
                    {
                        names.AddRange(key.GetValueNames());
                    }
                }
            }

            return names;
        }

        public string GetSystemLocale()
        {
            // Gives an empty string when the user key or the LocaleName value is missing.
            return GetKeyValue(RegistryHive.CurrentUser, @"Control Panel\International", "LocaleName", string.Empty);
        }

        /// <summary>
        /// Writes the value with the kind its type names (DWORD, QWORD, EXPAND_SZ, MULTI_SZ
        /// separated by '|', else a string), creating the key when needed.
        /// </summary>
        public async Task<RegistryKeyResult> WriteKey(string root, string key, string name, string type, string value)
        {
            // Yields once, so the caller gets an unfinished task before the synchronous registry
            // calls. If the caller has a synchronization context, the rest still runs on that
            // context.
            await Task.Yield();
            try
            {
                // CreateSubKey opens the key writable and creates any missing keys along the path.
                using (var registryKey = RegistryKey.OpenBaseKey(RootStringToHive(root), RegistryView.Default).CreateSubKey(key))
                {
                    // This checks the value, not the key, before writing. A new value in an
                    // existing key still counts as Created.
                    var existed = registryKey.GetValue(name) != null;
                    // The match ignores case, and a null type falls to the default branch and is
                    // written as a plain string.
                    switch (type?.ToUpperInvariant())
                    {
                        case "DWORD":
                        case "INTEGER":
                            // The text must parse as a signed 32-bit integer. "4294967295"
                            // overflows, and the exception is caught below, returning Error with
                            // the key possibly already created.
                            registryKey.SetValue(name, int.Parse(value, CultureInfo.InvariantCulture), RegistryValueKind.DWord);
                            break;
                        case "QWORD":
                            registryKey.SetValue(name, long.Parse(value, CultureInfo.InvariantCulture), RegistryValueKind.QWord);
                            break;
                        case "EXPAND_SZ":
                            registryKey.SetValue(name, value ?? string.Empty, RegistryValueKind.ExpandString);
                            break;
                        case "MULTI_SZ":
                            // For example, "a|b|c" becomes three strings, and a null or empty
                            // value becomes one empty string.
                            registryKey.SetValue(name, (value ?? string.Empty).Split('|'), RegistryValueKind.MultiString);
                            break;
                        default:
                            registryKey.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
                            break;
                    }

                    return existed ? RegistryKeyResult.Overwritten : RegistryKeyResult.Created;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Fehler beim Schreiben des Registrywertes '{root}\\{key}' '{name}'", root, key, name);
                return RegistryKeyResult.Error;
            }
        }

        /// <summary>
        /// Gives the installation the lowest instance number from 1 on that is not taken yet and
        /// writes its path and date there.
        /// </summary>
        public async Task<int> WriteNewInstallationRegistryKey(string registryKeyName, IComparablePath installationPath)
        {
            await Task.Yield();
            try
            {
                // Creates the product key when this is the first installation.
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).CreateSubKey(InstallationsKey(registryKeyName)))
                {
                    // Subkey names that are not numbers map to 0, so they never block a number
                    // from 1 on. For example, subkeys "1", "3" and "abc" give [1, 3, 0], and the
                    // loop below picks 2.
                    var takenNumbers = key.GetSubKeyNames().Select(x => int.TryParse(x, out var number) ? number : 0).ToList();
                    var instanceNumber = 1;
                    while (takenNumbers.Contains(instanceNumber))
                    {
                        instanceNumber++;
                    }

                    using (var instanceKey = key.CreateSubKey(instanceNumber.ToString()))
                    {
                        instanceKey.SetValue("Installationspfad", installationPath?.NormalizedPath ?? string.Empty);
                        // Local time, stored as a REG_SZ string in DateFormat.
                        instanceKey.SetValue("Installationsdatum", DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));
                    }

                    Logger.LogDebug("Installation '{path}' unter Instanznummer {number} in der Registry eingetragen", installationPath, instanceNumber);
                    return instanceNumber;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Fehler beim Anlegen der Instanz in der Registry");
                // -1 tells the caller it failed, because valid instance numbers start at 1.
                return -1;
            }
        }

        /// <summary>
        /// The DisplayVersion of the uninstaller entry; null when there is none.
        /// </summary>
        public Version GetUninstallerVersion()
        {
            // The (string)null argument fixes T as string and gives null as the default when the
            // entry or value is missing.
            var versionString = GetKeyValue(RegistryHive.LocalMachine, Uninstall + "\\" + UninstallerKeyName, "DisplayVersion", (string)null);
            // Version.TryParse needs at least major.minor. So "5", an empty string or a missing
            // value all give null.
            return Version.TryParse(versionString, out var version) ? version : null;
        }

        public async Task<bool> WriteUninstallerInformations(IComparablePath uninstallerPath, Version version, string publisher, string infoUrl)
        {
            await Task.Yield();
            try
            {
                // Each call creates the entry or writes over its existing values.
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).CreateSubKey(Uninstall + "\\" + UninstallerKeyName))
                {
                    key.SetValue("DisplayIcon", uninstallerPath?.NormalizedPath ?? string.Empty);
                    key.SetValue("DisplayName", Branding.CompanyName + " Setup");
                    // A null version is stored as an empty string, which GetUninstallerVersion
                    // reads back as null.
                    key.SetValue("DisplayVersion", version?.ToString() ?? string.Empty);
                    key.SetValue("Publisher", publisher ?? string.Empty);
                    // Both the uninstall and the modify commands start the uninstaller executable
                    // without arguments.
                    key.SetValue("UninstallString", uninstallerPath?.NormalizedPath ?? string.Empty);
                    key.SetValue("ModifyPath", uninstallerPath?.NormalizedPath ?? string.Empty);
                    // When infoUrl is empty, no URLInfoAbout is written and any value from an
                    // earlier call stays.
                    if (!string.IsNullOrEmpty(infoUrl))
                    {
                        key.SetValue("URLInfoAbout", infoUrl);
                    }

                    // No separate "Change" button in the program list.
                    key.SetValue("NoModify", 1, RegistryValueKind.DWord);
                }

                return true;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Fehler beim Anlegen des Uninstaller-Eintrags");
                return false;
            }
        }

        public async Task<bool> DeleteUninstallerInformations()
        {
            await Task.Yield();
            try
            {
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey(Uninstall, true))
                {
                    // A missing uninstall list key or a missing entry is not an error; the method
                    // still returns true.
                    key?.DeleteSubKeyTree(UninstallerKeyName, false);
                }

                return true;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Fehler beim Entfernen des Uninstaller-Eintrags");
                return false;
            }
        }

        /// <summary>
        /// Deletes the value name under the key, or the whole key when no name is given.
        /// </summary>
        public async Task<RegistryKeyResult> DeleteKey(string root, string key, string name)
        {
            await Task.Yield();
            try
            {
                // An unknown root gives HKLM through RootStringToHive.
                var baseKey = RegistryKey.OpenBaseKey(RootStringToHive(root), RegistryView.Default);
                if (string.IsNullOrEmpty(name))
                {
                    // DeleteSubKeyTree throws when the key is missing, so the key is checked first
                    // to report NotFound instead.
                    using (var existing = baseKey.OpenSubKey(key))
                    {
                        if (existing == null)
                        {
                            return RegistryKeyResult.NotFound;
                        }
                    }

                    // Removes the key with all its subkeys and values.
                    baseKey.DeleteSubKeyTree(key);
                    return RegistryKeyResult.Deleted;
                }

                using (var registryKey = baseKey.OpenSubKey(key, true))
                {
                    if (registryKey == null || registryKey.GetValue(name) == null)
                    {
                        return RegistryKeyResult.NotFound;
                    }

                    registryKey.DeleteValue(name);
                    return RegistryKeyResult.Deleted;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Fehler beim Löschen des Registrywertes '{root}\\{key}' '{name}'", root, key, name);
                return RegistryKeyResult.Error;
            }
        }

        /// <summary>
        /// instanceNumber is the subkey's name as written by WriteNewInstallationRegistryKey, for
        /// example "2".
        /// </summary>
        public async Task<bool> RemoveInstallationRegistryKey(string registryKeyName, string instanceNumber)
        {
            await Task.Yield();
            try
            {
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey(InstallationsKey(registryKeyName), true))
                {
                    Logger.LogDebug("Entferne Instanzschlüssel {number} unter '{key}'", instanceNumber, key?.Name);
                    // With the false flag, a missing instance subkey is not an error, and a
                    // missing product key skips the call, so both cases return true.
                    key?.DeleteSubKeyTree(instanceNumber, false);
                }

                return true;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Fehler beim Entfernen der Instanz {number} aus der Registry", instanceNumber);
                return false;
            }
        }
    }
}
