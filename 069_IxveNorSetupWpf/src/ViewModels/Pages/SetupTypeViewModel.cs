using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.ViewModels.Controls;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// Kind of a new installation (server with workplace, server only, workplace only), offered
    /// when the setup allows workplace installations; the choice goes into the installation
    /// options, then the program selection follows.
    /// </summary>
    public class SetupTypeViewModel : BaseViewModel
    {
        protected ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        protected ILogger Logger { get; }

        protected IAppManager AppManager { get; }

        public ObservableCollection<ISetupType> SetupTypes { get; } = new ObservableCollection<ISetupType>();

        public ICommand BackCommand { get; }

        public SetupTypeViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration)
        {
            AppManager = appManager;
            Logger = logger;
            RuntimeConfiguration = configuration;

            // Without installations the installation choice skips itself, so back leads to the
            // start page shown before it.
            BackCommand = new RelayCommand(o =>
            {
                if (!RuntimeConfiguration.GetInstallations().Any())
                {
                    AppManager.NavigateTo<StartPageViewModel>();
                    return;
                }

                AppManager.NavigateTo<InstallationSelectorViewModel>();
            });
            CreateSetupTypes();
        }

        /// <summary>
        /// The types of a new installation; an update of a server installation offers only the
        /// first two.
        /// </summary>
        protected virtual void CreateSetupTypes()
        {
            SetupTypes.Clear();
            AddSetupType(Uebersetzung.TT("Server + Arbeitsplatzinstallation"), true, true);
            AddSetupType(Uebersetzung.TT("Serverinstallation"), true, false);
            AddSetupType(Uebersetzung.TT("Arbeitsplatzinstallation"), false, true);
        }

        protected void AddSetupType(string name, bool isServerInstallation, bool isWorkplaceInstallation)
        {
            foreach (var setupType in SetupTypes)
            {
                setupType.IsLastType = false;
            }

            SetupTypes.Add(new SetupTypeSelectionViewModel
            {
                Name = name,
                IsLastType = true,
                SelectSetupTypeCommand = new RelayCommand(o => SelectSetupType(name, isServerInstallation, isWorkplaceInstallation))
            });
        }

        private void SelectSetupType(string name, bool isServerInstallation, bool isWorkplaceInstallation)
        {
            Logger.LogInformation("Installationsart gewählt: {name}", name);
            var options = RuntimeConfiguration.GetInstallationOptions();
            options.IsServerInstallation = isServerInstallation;
            options.IsWorkplaceInstallation = isWorkplaceInstallation;
            AppManager.NavigateTo<ProgramSelectorViewModel>();
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            CreateSetupTypes();
        }
    }
}
