/*
 * String extensions that look up localized text in LocalizeDictionary for its current culture and
 * treat a result containing "Key:" as a missing entry. Uebersetzung returns the key itself for a
 * missing entry. HoleAnzeigename reads "<name>Name" with fallbacks, and HoleBeschreibung reads
 * "<name>Beschreibung" through Uebersetzung.
 */
using System.Collections.Generic;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.Controls.Helper
{
    public static class UebersetzungsHelper
    {
        public static string Uebersetzung(this string key, bool returnKeyValue = false)
        {
            object uebersetzung = LocalizeDictionary.Instance.GetLocalizedObject(key, null, LocalizeDictionary.Instance.Culture);

            string uebersetzungAlsString = uebersetzung?.ToString();

            // A null lookup result passes through as null; with returnKeyValue true, the "Key:"
            // text is returned as it is.
            if (!returnKeyValue && uebersetzungAlsString?.Contains("Key:") == true)
            {
                return key;
            }

            return uebersetzungAlsString;
        }

        public static string HoleAnzeigename(this string name, string alternativerAnzeigename = null, bool returnNullWennNichtGefunden = false)
        {
            var nameKey = $"{name}Name";

            object uebersetzung = LocalizeDictionary.Instance.GetLocalizedObject(nameKey, null, LocalizeDictionary.Instance.Culture);

            // A null result becomes empty, which contains no "Key:" and so is returned as an empty
            // name.
            string uebersetzungAlsString = uebersetzung?.ToString() ?? string.Empty;

            if (uebersetzungAlsString.Contains("Key:"))
            {
                if (returnNullWennNichtGefunden)
                {
                    return null;
                }

                // Example: "Foo" with no entry "FooName" returns alternativerAnzeigename if it is
                // set, else "Foo".
                uebersetzungAlsString = !string.IsNullOrEmpty(alternativerAnzeigename) ? alternativerAnzeigename : name;
            }

            return uebersetzungAlsString;
        }

        public static string HoleBeschreibung(this string name)
        {
            var nameKey = $"{name}Beschreibung";

            return Uebersetzung(nameKey);
        }

        public static Dictionary<string, Dictionary<string, string>> Sprachverzeichnis { get; set; } = new Dictionary<string, Dictionary<string, string>>();
    }
}
