/*
 * Holds window-level state for the setup shell: the page view model being shown, version and
 * variant texts, whether the window may close, and the language list. The constructor picks the
 * first page from the start parameters, then reads version, language and variant data from the
 * setup configuration. Setting CurrentViewModel notifies bindings and then invokes
 * ViewModelChanged with the old and new page. A language change goes to the application first and
 * then to the current page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Factory.Interfaces;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.ViewModels.Windows
{
    public class MainWindowViewModel : BaseViewModel
    {
        private BaseViewModel _currentPageViewModel;

        public Action<BaseViewModel, BaseViewModel> ViewModelChanged;

        public string SetupLanguageVersion { get; set; }

        public string Versionnumber { get; set; }

        public string Buildnumber { get; set; }

        public bool ShowBuildNumber { get; set; }

        public string SetupArt { get; set; }

        public bool CanCloseApp { get; set; } = true;

        public List<DisplayLanguage> AvailableLanguages { get; }

        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        private IContactFactory ContactFactory { get; }

        private ILogger Logger { get; }

        public MainWindowViewModel(ILogger logger, ISetupRuntimeConfiguration configuration, IContactFactory contactFactory, List<DisplayLanguage> availableLanguages)
        {
            Logger = logger;
            // A non-blank install path or the INI-file flag starts directly in the installation
            // process and skips the start page. This first assignment runs inside the constructor,
            // before any handler can be attached to ViewModelChanged.
            if (!string.IsNullOrWhiteSpace(configuration.GetStartparameter().AutomaticInstallationInstallPath) || configuration.GetStartparameter().AutomaticInstallWithIniFile)
            {
                CurrentViewModel = App.Resolve<InstallationProcessViewModel>();
            }
            else
            {
                CurrentViewModel = App.Resolve<StartPageViewModel>();
            }

            var setupConfiguration = configuration.GetSetupConfiguration();

            Versionnumber = setupConfiguration.Version.ToShortString();
            ShowBuildNumber = setupConfiguration.ShowBuildNumber;
            // The build number is the revision part alone; for example, revision 1234 becomes
            // "1234". ShowBuildNumber decides whether it is shown.
            Buildnumber = setupConfiguration.Version.Revision.ToString();

            SetupLanguageVersion = setupConfiguration.LanguageSettings.Kuerzel;

            RuntimeConfiguration = configuration;
            ContactFactory = contactFactory;

            AvailableLanguages = availableLanguages;

            SetupArt = setupConfiguration.VariantName;
        }

        public void SetCanCloseApp(bool canCloseApp)
        {
            CanCloseApp = canCloseApp;
            // CanCloseApp has a plain auto setter, so this method is the path that also notifies
            // bindings.
            OnPropertyChanged(nameof(CanCloseApp));
        }

        /// <summary>
        /// Get or set the CurrentPageViewModel object
        /// </summary>
        public BaseViewModel CurrentViewModel
        {
            get => _currentPageViewModel;
            set
            {
                // Reference equality guard: assigning the page that is already current raises no
                // events.
                if (_currentPageViewModel == value)
                {
                    return;
                }

                var old = _currentPageViewModel;
                _currentPageViewModel = value;
                OnPropertyChanged(nameof(CurrentViewModel));
                // Runs after the property notification. old is null on the first assignment.
                ViewModelChanged?.Invoke(old, value);
            }
        }

        public void CreateKontakt(TextBlock kontaktTextBlock)
        {
            var setup = RuntimeConfiguration.GetSetupConfiguration();
            var icons = RuntimeConfiguration.GetIcons();

            // Builds the contact content into the given TextBlock from the sidebar language
            // settings and the configured icons.
            ContactFactory.CreateContact(kontaktTextBlock, setup.LanguageSettings.Sidebar, icons);
        }

        public void OnLanguageChanged(string languageToken)
        {
            Logger.LogDebug("Sprache geändert auf: {languageToken}", languageToken);
            App.OnLanguageChanged(languageToken);
            // The application-wide switch runs first so the current page re-reads its texts in the
            // new language. A null page is skipped.
            CurrentViewModel?.OnLanguageChanged();
        }
    }
}
