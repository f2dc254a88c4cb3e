// Stand-in for WPFLocalizeExtension's LocalizeDictionary (the library is not served by the package registry):
// only the members the setup UI calls. It keeps the current culture, announces its change and asks the provider.
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary : INotifyPropertyChanged
    {
        private CultureInfo culture;

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public static CultureInfo CurrentCulture => Instance.Culture;

        public event PropertyChangedEventHandler PropertyChanged;

        public ILocalizationProvider DefaultProvider { get; set; }

        public CultureInfo Culture
        {
            get => culture ?? Thread.CurrentThread.CurrentUICulture;
            set
            {
                culture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
            }
        }

        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            return DefaultProvider?.GetLocalizedObject(key, target, culture ?? Culture);
        }
    }
}
