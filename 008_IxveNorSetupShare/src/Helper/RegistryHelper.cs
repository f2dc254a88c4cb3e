/*
 * Turns a registry root abbreviation such as "HKCU" into the matching RegistryHive, as an
 * extension method on string.
 */
using Microsoft.Win32;

namespace IxveNor.Setup.Share.Helper
{
    public static class RegistryHelper
    {
        #region Public Methods

        public static RegistryHive RootStringToHive(this string root)
        {
            // LocalMachine is the fallback. Matching is exact and case-sensitive, so a null,
            // lowercase or unlisted string such as "hkcu" or "HKEY_CURRENT_USER" yields
            // LocalMachine.
            var hive = RegistryHive.LocalMachine;
            switch (root)
            {
                case "HKLM":
                    hive = RegistryHive.LocalMachine;
                    break;

                case "HKCU":
                    hive = RegistryHive.CurrentUser;
                    break;

                case "HKCR":
                    hive = RegistryHive.ClassesRoot;
                    break;

                case "HKCC":
                    hive = RegistryHive.CurrentConfig;
                    break;

                case "HKDD":
                    hive = RegistryHive.DynData;
                    break;

                case "HKPD":
                    hive = RegistryHive.PerformanceData;
                    break;

                case "HKU":
                    hive = RegistryHive.Users;
                    break;
            }
            return hive;
        }

        #endregion Public Methods
    }
}
