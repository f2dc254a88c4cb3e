using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Wpf.Manager;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// The installation paths and options of this run, read from and written straight into the
    /// runtime configuration's installation options (built from the chosen installation, the
    /// defaults, or the setup's ini file when the installer was started with it).
    /// </summary>
    public class InstallationOptionsViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }
        private IAppManager AppManager { get; }
        private IInstallationOptions Options { get; set; }

        public ObservableCollection<IInstallationPath> InstallationPaths { get; } = new ObservableCollection<IInstallationPath>();

        public InstallationOptionsViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration)
        {
            AppManager = appManager;
            Logger = logger;
            RuntimeConfiguration = configuration;

            BackCommand = new RelayCommand(o => AppManager.NavigateTo<ProgramSelectorViewModel>());
            // The entries were written into the options by the bindings; the checks follow.
            GoToNextStep = new RelayCommand(o => AppManager.NavigateTo<ExecuteCheckViewModel>());
        }

        public ICommand BackCommand { get; }
        public ICommand GoToNextStep { get; }

        public void LoadSettings()
        {
            Logger.LogDebug("Lade Installationsoptionen");
            Options = RuntimeConfiguration.GetInstallationOptions();

            InstallationPaths.Clear();
            foreach (var path in Options.InstallationsPath.Where(x => !x.IsStatic))
            {
                InstallationPaths.Add(path);
            }

            OnPropertyChanged(nameof(ShouldCreateDesktopIcons));
            OnPropertyChanged(nameof(ShouldCreateProgramIcons));
            OnPropertyChanged(nameof(ShouldRegisterAsProgramsComServer));
            OnPropertyChanged(nameof(CreateSystemRestorePoint));
        }

        /// <summary>
        /// The paths of an installation being updated stay where they are.
        /// </summary>
        public bool CanChangePaths => RuntimeConfiguration.GetInstallationInformation() == null;

        public bool CanRegisterComServer => RuntimeConfiguration.GetSetupConfiguration().Packages.Any(x => x.Configuration?.ComServerCapable ?? false);

        public bool ShouldCreateDesktopIcons
        {
            get => Options?.ShouldCreateDesktopIcons ?? false;
            set => Options.ShouldCreateDesktopIcons = value;
        }

        public bool ShouldCreateProgramIcons
        {
            get => Options?.ShouldCreateProgramIcons ?? false;
            set => Options.ShouldCreateProgramIcons = value;
        }

        public bool ShouldRegisterAsProgramsComServer
        {
            get => Options?.ShouldRegisterAsProgramsComServer ?? false;
            set => Options.ShouldRegisterAsProgramsComServer = value;
        }

        public bool CreateSystemRestorePoint
        {
            get => Options?.CreateSystemRestorePoint ?? false;
            set => Options.CreateSystemRestorePoint = value;
        }
    }
}
