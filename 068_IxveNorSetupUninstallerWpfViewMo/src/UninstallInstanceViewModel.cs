/*
 * Lists the installations the uninstaller can remove. LoadInstallations loads and validates them
 * from the uninstaller database through IUninstallRuntimeConfiguration. It then wraps each one,
 * together with its installer setup, in an InstallationSelectionViewModel whose command records
 * that installation for uninstalling and moves on to UninstallProgramViewModel. Language changes
 * are passed on to every entry.
 */
using Microsoft.Extensions.Logging;

using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class UninstallInstanceViewModel : BaseViewModel
    {
        private IRuntimeInformations RuntimeInformations { get; }
        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }
        public ObservableCollection<InstallationSelectionViewModel> Installations { get; } = new ObservableCollection<InstallationSelectionViewModel>();

        public UninstallInstanceViewModel(ILogger logger, IUninstallRuntimeConfiguration uninstallRuntimeConfiguration, IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            RuntimeConfiguration = uninstallRuntimeConfiguration;
            Logger = logger;
        }

        private bool _isLoadingInstallations;
        public bool IsLoadingInstallations
        {
            get => _isLoadingInstallations;
            set
            {
                _isLoadingInstallations = value;
                OnPropertyChanged(nameof(IsLoadingInstallations));
            }
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            foreach (var installationSelectionViewModel in Installations)
            {
                installationSelectionViewModel.OnLanguageChanged();
            }
        }

        public async Task<bool> LoadInstallations()
        {
            // Entries that were already loaded are reused. If an earlier load found no
            // installations, the list is empty and the database is read again.
            if (Installations.Any())
            {
                Logger.LogDebug("Die Installationsinformationen wurden bereits einmal geladen und nun wieder verwendet");
                return true;
            }
            IsLoadingInstallations = true;
            Logger.LogInformation("Lade alle deinstallierbaren Installationen");
            // Loading must finish before validation, and both must finish before GetInstallations
            // is read.
            await RuntimeConfiguration.LoadInstallationsFromUninstallerDatabase();
            await RuntimeConfiguration.ValidateInstallationsFromUninstallerDatabase();
            var installations = RuntimeConfiguration.GetInstallations();
            foreach (var installation in installations)
            {
                var setup = RuntimeConfiguration.GetInstallerSetup(installation.InstanceNumber);
                // Only the last installation in the returned sequence is flagged as the oldest,
                // and each selection command captures this loop's installation.
                Installations.Add(new InstallationSelectionViewModel(setup, installation, new RelayCommand(o =>
                {
                    RuntimeConfiguration.SetInstallationToUninstall(installation);
                    App.NavigateTo<UninstallProgramViewModel>();
                }), installations.Last() == installation, RuntimeInformations));
            }

            await Task.Yield();
            IsLoadingInstallations = false;
            return true;
        }

    }
}
