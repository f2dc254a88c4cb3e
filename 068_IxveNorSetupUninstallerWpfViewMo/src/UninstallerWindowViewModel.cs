/*
 * Backs the uninstaller main window. At construction it reads the version, build number, language
 * code, variant name and license-free display languages from the setup configuration. It also
 * holds the page currently shown and whether the window may be closed. CreateKontakt fills a given
 * TextBlock through IContactFactory with the setup's Sidebar language settings and icons. A
 * language switch goes to App first and is then passed on to the current page.
 */
using IxveNor.Setup.Controls.Factory.Interfaces;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Models.Extensions;

using System.Collections.Generic;
using System.Windows.Controls;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class UninstallerWindowViewModel : BaseViewModel
    {
        private BaseViewModel _currentViewModel;

        public string SetupLanguageVersion { get; set; }
        public string Versionnumber { get; set; }
        public string Buildnumber { get; set; }
        public bool ShowBuildNumber { get; set; }
        public string SetupArt { get; set; }

        public List<DisplayLanguage> AvailableLanguages { get; set; }
        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }
        private IContactFactory ContactFactory { get; }
        
        public UninstallerWindowViewModel(IUninstallRuntimeConfiguration uninstallRuntimeConfiguration, IContactFactory contactFactory)
        {
            RuntimeConfiguration = uninstallRuntimeConfiguration;
            ContactFactory = contactFactory;

            // As the installer's window, from the setup: before an installation is chosen the
            // last installed one.
            var setupConfiguration = RuntimeConfiguration.GetSetupConfiguration();
            Versionnumber = setupConfiguration.Version.ToShortString();
            ShowBuildNumber = setupConfiguration.ShowBuildNumber;
            // The build number is the version's Revision component. Example: version 5.2.0.1234
            // gives "1234", while ShowBuildNumber is copied separately from the setup.
            Buildnumber = setupConfiguration.Version.Revision.ToString();
            SetupLanguageVersion = setupConfiguration.LanguageSettings.Kuerzel;
            SetupArt = setupConfiguration.VariantName;
            AvailableLanguages = DisplayLanguage.LizenzFreeLanguages(setupConfiguration);
        }
        /// <summary>
        /// Setting this raises PropertyChanged so bindings to the window content pick up the new
        /// page.
        /// </summary>
        public BaseViewModel CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                _currentViewModel = value;
                OnPropertyChanged(nameof(CurrentViewModel));
            }
        }

        /// <summary>
        /// Starts true, so closing is allowed until something sets it false.
        /// </summary>
        private bool _canCloseApp = true;
        public bool CanCloseApp
        {
            get => _canCloseApp;
            set
            {
                _canCloseApp = value;
                OnPropertyChanged(nameof(CanCloseApp));
            }

        }

        public void CreateKontakt(TextBlock kontaktTextBlock)
        {
            // The configuration and icons are fetched on each call rather than kept from the
            // constructor.
            var setupConfiguration = RuntimeConfiguration.GetSetupConfiguration();
            var icons = RuntimeConfiguration.GetIcons();
            ContactFactory.CreateContact(kontaktTextBlock, setupConfiguration.LanguageSettings.Sidebar, icons);
        }

        public void OnLanguageChanged(string languageToken)
        {
            App.OnLanguageChanged(languageToken);
            // With no current page, only App receives the new language.
            CurrentViewModel?.OnLanguageChanged();
        }
        
    }
}
