using Microsoft.Win32;
using System;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Abstraction over the Windows registry so setup code can be tested without touching the real
    /// registry. Methods returning IRegistry hand back a new wrapped key, which the caller must
    /// Close when done.
    /// </summary>
    public interface IRegistry
    {
        string Name { get; }

        IRegistry OpenSubKey(string schluesselName);

        /// <summary>
        /// With erstellenWennNichExistent set, a missing key is created instead of returned as
        /// absent; schreibbar opens it for writing.
        /// </summary>
        IRegistry OpenSubKey(string schluesselName, bool schreibbar, bool erstellenWennNichExistent);

        IRegistry OpenSubKey(string schluesselName, RegistryKeyPermissionCheck permissionCheck);

        IRegistry OpenKey(RegistryHive hive, string schluesselName);

        IRegistry OpenKey(RegistryHive hive, string schluesselName, bool schreibbar, bool erstellenWennNichExistent);

        IRegistry OpenKey(RegistryHive hive, string schluesselName, RegistryKeyPermissionCheck permissionCheck);

        /// <summary>
        /// The explicit RegistryView selects the 32-bit or 64-bit view, so a 32-bit setup process
        /// can reach the other view.
        /// </summary>
        IRegistry OpenKey(RegistryHive hive, RegistryView view, string schluesselName, RegistryKeyPermissionCheck permissionCheck);

        object GetValue(string wertName);

        string[] GetSubKeyNames();

        string[] GetValueNames();

        void Close();

        void DeleteSubKeyTree(string valueName);

        IRegistry CreateKey(string keyName);

        /// <summary>
        /// Writes a value whose name comes from the SetupRegistryWert enum, so callers cannot
        /// misspell the known setup value names.
        /// </summary>
        void Write(Enum.SetupRegistryWert valueName, string wert);

        /// <summary>
        /// Wert in die Registry schreiben
        /// </summary>
        /// <param name="name">Name des Registryeintrags (leer bedeutet Standardwert setzen)</param>
        /// <param name="type">
        /// Type - "DWORD" - Der Wert muss ein Int32, UInt32, UInt16 oder byte-Array sein.
        /// Type - "SZ" - Der Wert kann ein beliebiger Typ sein.
        /// Type - "EXPAND_SZ" - Der Wert kann ein beliebiger Typ sein.
        /// Type - "PATH_SZ" - Der Wert muss vom Typ ComparablePath sein ODER (!!!) eine Liste mit ComparablePath darstellen.
        /// Es kann ein Einzelpfad, oder eine Liste sein.
        /// </param>
        /// <param name="value"></param>
        void Write(string name, string type, object value);

        /// <summary>
        /// Errors are passed to the logging callback together with the value name.
        /// </summary>
        void WriteStringValue(string name, string value, Action<string, Exception> logging);

        void DeleteValue(string valueName);
    }
}
