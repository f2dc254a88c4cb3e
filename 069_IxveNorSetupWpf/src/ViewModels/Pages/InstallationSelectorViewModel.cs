/*
 * Shows the installations found on the machine and lets the user update one or start a new
 * install. FillInstallationsList builds one item per installation once and reuses them later; each
 * item's command records the chosen installation in the runtime configuration and navigates to the
 * next page. A new install is blocked when the only installation found is single-instance.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.Models;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class InstallationSelectorViewModel : BaseViewModel
    {
        private IRuntimeInformations RuntimeInformations { get; }
        public ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }

        /// <summary>
        /// Clears the selected update target with a null installation, then goes to the setup-type
        /// page if workplace installs are possible, otherwise straight to program selection.
        /// </summary>
        public ICommand NewInstallationCommand { get; }
        public bool CanInstallNew { get; private set; }

        private IAppManager AppManager { get; }
        
        public ObservableCollection<InstallationSelectionViewModel> Installations { get; } =
            new ObservableCollection<InstallationSelectionViewModel>();

        public InstallationSelectorViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration, IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            RuntimeConfiguration = configuration;
            Logger = logger;
            CanInstallNew = true;
            AppManager = appManager;
            
            NewInstallationCommand = new RelayCommand((o) =>
            {
                RuntimeConfiguration.SetUpdateInstallation(null, true);
                if (RuntimeConfiguration.GetSetupConfiguration().WorkplaceInstallationIsPossible)
                {
                    AppManager.NavigateTo<SetupTypeViewModel>();
                }
                else
                {
                    AppManager.NavigateTo<ProgramSelectorViewModel>();
                }
            });
        }

        /// <summary>
        /// Installs already in the collection are reused; if none were found, the list is empty and
        /// it is read again on the next call.
        /// </summary>
        public async Task<bool> FillInstallationsList()
        {
            if (Installations.Any())
            {
                Logger.LogDebug("Die Installationsinformationen wurden bereits einmal geladen und nun wieder verwendet");
                return true;
            }

            var installations = RuntimeConfiguration.GetInstallations();

            foreach (var installation in installations)
            {
                Installations.Add(new InstallationSelectionViewModel(RuntimeConfiguration.GetSetupConfiguration(), installation,
                    new RelayCommand((o) =>
                    {
                        RuntimeConfiguration.SetUpdateInstallation(installation, true);
                        // Installations with no recorded workplace flag go to the update
                        // setup-type page to choose one; the others skip straight to program
                        // selection.
                        if (!installation.IsWorkplaceInstallation.HasValue)
                        {
                            AppManager.NavigateTo<SetupTypeUpdateViewModel>();
                        }
                        else
                        {
                            AppManager.NavigateTo<ProgramSelectorViewModel>();
                        }
                    }), installations.Last() == installation, RuntimeInformations));
            }

            // Example: one installation found with IsSingleInstanceInstallation set, so
            // CanInstallNew becomes false; with zero or several it stays true.
            if (installations.Count() == 1 && installations.First().IsSingleInstanceInstallation)
            {
                CanInstallNew = false;
                OnPropertyChanged(nameof(CanInstallNew));
            }

            await Task.Yield();
            return true;
        }

        /// <summary>
        /// Passes the language change on to each item so they update their own text.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            foreach (var installation in Installations)
            {
                installation.OnLanguageChanged();
            }
        }
    }
}
