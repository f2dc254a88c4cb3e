// Stand-in for WPFLocalizeExtension's provider contract (the library is not served by the package registry):
// only the members the setup UI's LocalizationProvider implements.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;

namespace WPFLocalizeExtension.Providers
{
    public delegate void ProviderChangedEventHandler(object sender, EventArgs args);

    public delegate void ProviderErrorEventHandler(object sender, EventArgs args);

    public delegate void ValueChangedEventHandler(object sender, EventArgs args);

    public interface ILocalizationProvider
    {
        FullyQualifiedResourceKeyBase GetFullyQualifiedResourceKey(string key, DependencyObject target);

        object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture);

        event ProviderChangedEventHandler ProviderChanged;

        event ProviderErrorEventHandler ProviderError;

        event ValueChangedEventHandler ValueChanged;

        ObservableCollection<CultureInfo> AvailableCultures { get; }
    }

    public abstract class FullyQualifiedResourceKeyBase
    {
    }

    public class FQAssemblyDictionaryKey : FullyQualifiedResourceKeyBase
    {
        /// <summary>
        /// The library's FQAssemblyDictionaryKey keeps key, assembly and dictionary as properties;
        /// this stub's constructor ignores all three and stores nothing.
        /// </summary>
        public FQAssemblyDictionaryKey(string key, string assembly, string dictionary)
        {
        }
    }
}
