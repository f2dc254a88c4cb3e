/*
 * Returns the SharedDLLs registry value names (file paths) that contain any of the given file
 * names. A missing key, or any other failure, is logged and yields what was collected so far, at
 * worst an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using IxveNor.Setup.Share.Interfaces;

namespace IxveNor.Setup.Ui.Helper.InnoSetupFinder
{
    public static class RegistryKeyHelper
    {
        #region Methoden

        public static string[] HoleRegistrySharedDllsFuerDateiNamen(ISetupExternalMethods externeMethoden, string[] dateinamen)
        {
            var returnWerte = new List<string>();
            try
            {
                var key = externeMethoden.Registry.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\SharedDLLs", RegistryKeyPermissionCheck.ReadSubTree);
                if (key == null)
                {
                    throw new KeyNotFoundException("Konnnte SharedDLL SubKey nicht öffnen.");
                }

                foreach (var dateiname in dateinamen)
                {
                    // The substring match is case-sensitive. A value name that contains two of the
                    // given names is returned twice.
                    returnWerte.AddRange(key.GetValueNames().Where(x => x.Contains(dateiname)));
                }
            }
            catch (Exception e)
            {
                externeMethoden?.Logging?.Exception("Hole Shared DLLs Exception", e);
            }

            return returnWerte.ToArray();
        }

        #endregion
    }
}
