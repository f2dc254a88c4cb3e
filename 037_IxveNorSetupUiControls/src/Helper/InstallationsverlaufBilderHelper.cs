/*
 * Picks the installation-progress image list for the current LocalizeDictionary culture, keyed by
 * culture name. It falls back to the first key starting with "de". It returns an empty list when
 * neither exists or the dictionary is null or empty.
 */
using WPFLocalizeExtension.Engine;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Controls.Helper
{
    public static class InstallationsverlaufBilderHelper
    {
        public static List<InstallationsverlaufBild> HoleInstallationsverlaufBildListeFuerKultur(Dictionary<string, List<InstallationsverlaufBild>> bildverzeichnis)
        {
            CultureInfo culture = LocalizeDictionary.CurrentCulture;

            if (bildverzeichnis == null || !bildverzeichnis.Any())
            {
                return new List<InstallationsverlaufBild>();
            }

            if (bildverzeichnis.ContainsKey(culture.Name))
            {
                return bildverzeichnis[culture.Name];
            }
            else if (bildverzeichnis.Any(x => x.Key?.StartsWith("de") == true))
            {
                // Example: culture "en-US" with keys "de-DE" and "fr-FR" returns the "de-DE" list.
                return bildverzeichnis.FirstOrDefault(x => x.Key?.StartsWith("de") == true).Value;
            }
            else
            {
                return new List<InstallationsverlaufBild>();
            }
        }
    }
}
