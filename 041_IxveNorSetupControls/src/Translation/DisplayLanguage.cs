using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Translation;

namespace IxveNor.Setup.Controls.Translation
{
    /// <summary>
    /// A language the user can switch to: the token handed to OnLanguageChanged and the name shown.
    /// </summary>
    public class DisplayLanguage
    {
        public DisplayLanguage(string token, string name)
        {
            Token = token;
            Name = name;
        }

        public string Token { get; }
        public string Name { get; }

        /// <summary>
        /// The languages offered without a licence in the setup's region.
        /// </summary>
        public static List<DisplayLanguage> LizenzFreeLanguages(InstallerSetup setupConfiguration)
        {
            return AppTranslation.Instance.GetLizenzFreeIdentifiers(Region(setupConfiguration))
                .Select(x => new DisplayLanguage(StandardLanguageManager.ConvertIdentifierToLegacyCulture(x), AppTranslation.Instance.GetDisplayName(x)))
                .ToList();
        }

        /// <summary>
        /// The language version's short name as a translation region: D is DE, CH and AT stay.
        /// </summary>
        public static string Region(InstallerSetup setupConfiguration)
        {
            var kuerzel = setupConfiguration.LanguageSettings.Kuerzel;
            return kuerzel == "D" ? "DE" : kuerzel;
        }
    }
}
