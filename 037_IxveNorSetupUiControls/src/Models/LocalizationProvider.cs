/*
 * Serves localized strings to the localization extension from a nested dictionary that is keyed
 * first by culture name and then by resource key. The available cultures are built from that same
 * dictionary.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using IxveNor.Setup.Ui.Controls.Helper;
using WPFLocalizeExtension.Providers;

namespace IxveNor.Setup.Ui.Controls.Models
{
    public class LocalizationProvider : ILocalizationProvider
    {
        public FullyQualifiedResourceKeyBase GetFullyQualifiedResourceKey(string key, DependencyObject target)
        {
            return new FQAssemblyDictionaryKey(key, null, null);
        }

        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            // The match is on the exact culture name, so "de-DE" does not fall back to a "de"
            // entry.
            if (UebersetzungsHelper.Sprachverzeichnis.ContainsKey(culture.Name))
            {
                var sprachverzeichnis = UebersetzungsHelper.Sprachverzeichnis[culture.Name];
                if (key != null && sprachverzeichnis.ContainsKey(key))
                {
                    return sprachverzeichnis[key];
                }
            }

            // A missing culture or key gives a visible marker such as "Key: Titel", and a null key
            // gives "Key: ".
            return "Key: " + key;
        }

        /// <summary>
        /// These events are declared for the interface but are not raised in this class.
        /// </summary>
        public event ProviderChangedEventHandler ProviderChanged;
        public event ProviderErrorEventHandler ProviderError;
        public event ValueChangedEventHandler ValueChanged;

        public ObservableCollection<CultureInfo> AvailableCultures
        {
            get
            {
                // Each read builds a new collection from the dictionary's culture names.
                return new ObservableCollection<CultureInfo>(UebersetzungsHelper.Sprachverzeichnis.Keys.Select(x => new CultureInfo(x)));
            }
        }
    }
}
