/*
 * Puts Microsoft.Win32.RegistryKey behind IRegistry. Callers start from the keyless instance and
 * open a key through an OpenSubKey or OpenKey overload. They then read, write, list or delete on
 * the returned wrapper and close it with Close. OpenKey overloads open a base key for the chosen
 * hive and view, take the sub key from it, then dispose the base key. The four-argument OpenKey
 * does this through a temporary wrapper, so it reuses the open-or-create logic of OpenSubKey.
 */
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
namespace IxveNor.Setup.Share.Models.External
{
    /// <summary>
    /// IRegistry over Microsoft.Win32.RegistryKey. The instance made with the public constructor
    /// wraps no key, serves the OpenKey members and opens sub keys from HKEY_LOCAL_MACHINE; every opened key comes back wrapped, or null
    /// when it does not exist.
    /// </summary>
    public class RegistryMethods : IRegistry
    {
        public RegistryMethods()
        {
        }

        private RegistryMethods(RegistryKey key)
        {
            Key = key;
        }

        private RegistryKey Key { get; }

        private RegistryKey Basis => Key ?? Microsoft.Win32.Registry.LocalMachine;

        public string Name => Key?.Name;

        public IRegistry OpenSubKey(string schluesselName)
        {
            return Wrap(Basis.OpenSubKey(schluesselName));
        }

        public IRegistry OpenSubKey(string schluesselName, bool schreibbar, bool erstellenWennNichExistent)
        {
            var key = Basis.OpenSubKey(schluesselName, schreibbar);
            // A key is created only when opening found nothing and creation was requested;
            // CreateSubKey opens it writable whatever schreibbar says.
            if (key == null && erstellenWennNichExistent)
            {
                key = Basis.CreateSubKey(schluesselName);
            }
            return Wrap(key);
        }

        public IRegistry OpenSubKey(string schluesselName, RegistryKeyPermissionCheck permissionCheck)
        {
            return Wrap(Basis.OpenSubKey(schluesselName, permissionCheck));
        }

        public IRegistry OpenKey(RegistryHive hive, string schluesselName)
        {
            return OpenKey(hive, RegistryView.Default, schluesselName, RegistryKeyPermissionCheck.Default);
        }

        public IRegistry OpenKey(RegistryHive hive, string schluesselName, bool schreibbar, bool erstellenWennNichExistent)
        {
            using (var basis = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            {
                // The temporary wrapper holds basis as its Key, so schluesselName is resolved
                // below the chosen hive instead of HKEY_LOCAL_MACHINE.
                return new RegistryMethods(basis).OpenSubKey(schluesselName, schreibbar, erstellenWennNichExistent);
            }
        }

        public IRegistry OpenKey(RegistryHive hive, string schluesselName, RegistryKeyPermissionCheck permissionCheck)
        {
            return OpenKey(hive, RegistryView.Default, schluesselName, permissionCheck);
        }

        public IRegistry OpenKey(RegistryHive hive, RegistryView view, string schluesselName, RegistryKeyPermissionCheck permissionCheck)
        {
            using (var basis = RegistryKey.OpenBaseKey(hive, view))
            {
                return Wrap(basis.OpenSubKey(schluesselName, permissionCheck));
            }
        }

        /// <summary>
        /// Like the other value, listing and delete members, this needs a wrapper returned by an
        /// Open or Create member; on the keyless instance Key is null.
        /// </summary>
        public object GetValue(string wertName)
        {
            return Key.GetValue(wertName);
        }

        public string[] GetSubKeyNames()
        {
            return Key.GetSubKeyNames();
        }

        public string[] GetValueNames()
        {
            return Key.GetValueNames();
        }

        public void Close()
        {
            Key?.Close();
        }

        public void DeleteSubKeyTree(string valueName)
        {
            Key.DeleteSubKeyTree(valueName);
        }

        public IRegistry CreateKey(string keyName)
        {
            return Wrap(Key.CreateSubKey(keyName));
        }

        public void Write(SetupRegistryWert valueName, string wert)
        {
            // The enum member's name becomes the registry value name.
            Key.SetValue(valueName.ToString(), wert);
        }

        public void Write(string name, string type, object value)
        {
            switch (type)
            {
                // Both type names store the value as a 32-bit DWORD.
                case "DWORD":
                case "integer":
                    Key.SetValue(name, value, RegistryValueKind.DWord);
                    break;
                case "SZ":
                    Key.SetValue(name, value?.ToString() ?? string.Empty, RegistryValueKind.String);
                    break;
                case "EXPAND_SZ":
                    Key.SetValue(name, value?.ToString() ?? string.Empty, RegistryValueKind.ExpandString);
                    break;
                case "PATH_SZ":
                    // A list of paths is written as one value separated by ';', as in PATH.
                    var pfade = value as IEnumerable<ComparablePath>;
                    // A path list is joined, a single ComparablePath gives its NormalizedPath, and
                    // anything else gives its ToString. A null entry joins as an empty part, so a
                    // list of C:\A and null gives "C:\A;".
                    var text = pfade != null ? string.Join(";", pfade.Select(x => x?.NormalizedPath)) : (value as ComparablePath)?.NormalizedPath ?? value?.ToString();
                    Key.SetValue(name, text ?? string.Empty, RegistryValueKind.String);
                    break;
                default:
                    // Type names match case-sensitively, so any other name, for example "dword",
                    // throws.
                    throw new NotSupportedException($"Registrytyp '{type}' wird nicht unterstützt.");
            }
        }

        public void WriteStringValue(string name, string value, Action<string, Exception> logging)
        {
            try
            {
                Key.SetValue(name, value);
            }
            catch (Exception e)
            {
                // Failures are reported through logging rather than thrown; without a logging
                // delegate they pass silently.
                logging?.Invoke($"Fehler beim Schreiben des Registrywertes '{name}' in '{Name}'", e);
            }
        }

        public void DeleteValue(string valueName)
        {
            // With false, a missing value is ignored instead of throwing.
            Key.DeleteValue(valueName, false);
        }

        private static IRegistry Wrap(RegistryKey key)
        {
            // A missing key stays null, so callers test the result for null instead of getting a
            // wrapper around nothing.
            return key == null ? null : new RegistryMethods(key);
        }
    }
}
