using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// The products of the setup with what happens to each of them: a new installation installs
    /// the chosen ones; an update adds the chosen new ones and updates, repairs or refuses to
    /// downgrade the installed ones. The chosen ids go to the runtime configuration.
    /// </summary>
    public class ProgramSelectorViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IRuntimeVariablesManager RuntimeVariablesManager { get; }
        private IMessageBoxManager MessageBoxManager { get; }
        private ILogger Logger { get; }
        private IAppManager AppManager { get; }

        public ObservableCollection<IProgramSelection> Programs { get; } = new ObservableCollection<IProgramSelection>();

        public ProgramSelectorViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration,
            IRuntimeInformations runtimeInformations, IRuntimeVariablesManager runtimeVariablesManager, IMessageBoxManager messageBoxManager)
        {
            AppManager = appManager;
            Logger = logger;
            RuntimeConfiguration = configuration;
            RuntimeInformations = runtimeInformations;
            RuntimeVariablesManager = runtimeVariablesManager;
            MessageBoxManager = messageBoxManager;

            SelectedProgramCheckedChangedCommand = new RelayCommand(o => OnPropertyChanged(nameof(CanGoToNextStep)));
            SelectAllCommand = new RelayCommand(o => SetAllSelected(true));
            DeselectAllCommand = new RelayCommand(o => SetAllSelected(false));
            // Without installations the installation choice skips itself, so back leads to the
            // setup type where that page was shown.
            BackCommand = new RelayCommand(o =>
            {
                if (!RuntimeConfiguration.GetInstallations().Any() && RuntimeConfiguration.GetSetupConfiguration().WorkplaceInstallationIsPossible)
                {
                    AppManager.NavigateTo<SetupTypeViewModel>();
                    return;
                }

                AppManager.NavigateTo<InstallationSelectorViewModel>();
            });
            GoToNextStep = new RelayCommand(o =>
            {
                // Every selected entry is passed on, including those whose action cannot be
                // changed (the installed programs of an update).
                RuntimeConfiguration.SetSelectedProgramIds(Programs.Where(x => x.IsSelected).Select(x => x.Id));
                AppManager.NavigateTo<InstallationOptionsViewModel>();
            }, o => CanGoToNextStep);
        }

        public ICommand SelectedProgramCheckedChangedCommand { get; }
        public ICommand SelectAllCommand { get; }
        public ICommand DeselectAllCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand GoToNextStep { get; }

        /// <summary>
        /// At least one program is chosen and none of them would be downgraded.
        /// </summary>
        public bool CanGoToNextStep => Programs.Any(x => x.IsSelected) && Programs.All(x => x.SelectedOption != ProgramSelectionOptions.Downgrade);

        public bool IsUpdate => RuntimeConfiguration.GetInstallationInformation() != null;

        /// <summary>
        /// An update of a server installation needs the minimum StandardXml version the setup
        /// names, as the silent installation checks it too.
        /// </summary>
        public async Task<bool> MeetRequirements()
        {
            var installation = RuntimeConfiguration.GetInstallationInformation();
            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            if (installation != null && installation.IsServerInstallation && installation.HasStandardXml && !string.IsNullOrEmpty(setupConfig.MinimumStandardXmlVersion)
                && int.Parse(setupConfig.MinimumStandardXmlVersion) > installation.GetStandardXmlVersion())
            {
                Logger.LogError("Das Update ist erst ab Version {minVersion} möglich.", setupConfig.MinimumVersionAsText);
                await MessageBoxManager.Show(
                    Uebersetzung.FormatTT("Das Update ist erst ab Version {0} möglich. Bitte installieren Sie mindestens die Version {0} und reorganisieren Sie die Mandanten, bevor Sie das Update auf diese Version erneut starten.", setupConfig.MinimumVersionAsText),
                    Uebersetzung.TT("Hinweis"), MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lists the packages visible in the product list and their features (placed just after
        /// their parent), sorted by position. The list is rebuilt on every call.
        /// </summary>
        public async Task<bool> LoadPackages()
        {
            Logger.LogInformation("Lade installierbare Programme");
            Programs.Clear();
            var list = new List<IProgramSelection>();
            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            var installation = RuntimeConfiguration.GetInstallationInformation();
            var icons = RuntimeConfiguration.GetIcons();
            var setupVariables = RuntimeConfiguration.GetSetupVariables();

            var visiblePackages = setupConfig.Packages
                .Where(x => RuntimeVariablesManager.ConditionMet(x.GetVisibleInProductsList(), setupVariables.Concat(x.Variables ?? new List<IxveNor.Setup.Models.XML.Variable>()), false));

            foreach (var package in visiblePackages)
            {
                var programSelection = CreateProgramSelection(package, installation, icons, setupConfig.Version);
                list.Add(programSelection);

                foreach (var featureName in package.Configuration.Features)
                {
                    var feature = setupConfig.Packages.FirstOrDefault(x => x.Type == featureName);
                    if (feature != null)
                    {
                        var featureSelection = CreateProgramSelection(feature, installation, icons, setupConfig.Version);
                        featureSelection.SetFeaturePosition(programSelection.Position);
                        list.Add(featureSelection);
                    }
                }
            }

            var orderedList = list.OrderBy(x => x.Position).ToList();
            foreach (var programSelection in orderedList)
            {
                programSelection.IsLastProduct = orderedList.Last() == programSelection;
                Programs.Add(programSelection);
            }

            OnPropertyChanged(nameof(CanGoToNextStep));
            await Task.Yield();
            return true;
        }

        /// <summary>
        /// Not installed: install (new installation) or add (update), to choose. Installed: update
        /// when the setup's package is newer, repair when equal, downgrade (not possible) when
        /// older or when the whole installation is newer than the setup; these are fixed.
        /// </summary>
        private ProgramSelectionViewModel CreateProgramSelection(PackageSettings package, InstallationInformation installation, List<IxveNor.Setup.Models.Icon> icons, System.Version setupVersion)
        {
            var packageInfo = installation?.Packages?.FirstOrDefault(x => x.Id == package.Type)
                              ?? new PackageInfo { Id = package.Type, IsInstalled = false, IsVisible = true };

            ProgramSelectionOptions option;
            var canBeChanged = false;
            var isSelected = false;
            if (!packageInfo.IsInstalled)
            {
                option = installation == null ? ProgramSelectionOptions.Installed : ProgramSelectionOptions.Add;
                canBeChanged = true;
            }
            else
            {
                var packageVersion = package.Version(setupVersion);
                if (installation.WouldBeDowngrade || packageVersion < packageInfo.Version)
                {
                    option = ProgramSelectionOptions.Downgrade;
                }
                else
                {
                    option = packageVersion == packageInfo.Version ? ProgramSelectionOptions.Repair : ProgramSelectionOptions.Update;
                    isSelected = true;
                }
            }

            Logger.LogDebug("Programm {type}: {option}", package.Type, option);
            return new ProgramSelectionViewModel(package, packageInfo, icons.GetBitmapWithPath(package.Configuration.Icon),
                SelectedProgramCheckedChangedCommand, RuntimeInformations, option, canBeChanged, isSelected);
        }

        /// <summary>
        /// Chooses what was chosen before (going back to this page), else every program of a new
        /// installation; the installed programs of an update are chosen already.
        /// </summary>
        public async Task<bool> PreSelectPackages()
        {
            var selectedIds = RuntimeConfiguration.GetSelectedPackageSettings().Select(x => x.Type).ToList();
            foreach (var program in Programs.Where(x => x.PlannedActionCanBeChanged))
            {
                program.IsSelected = selectedIds.Any()
                    ? selectedIds.Contains(program.Id)
                    : program.SelectedOption == ProgramSelectionOptions.Installed;
            }

            OnPropertyChanged(nameof(CanGoToNextStep));
            await Task.Yield();
            return true;
        }

        private void SetAllSelected(bool selected)
        {
            foreach (var program in Programs.Where(x => x.PlannedActionCanBeChanged))
            {
                program.IsSelected = selected;
            }

            OnPropertyChanged(nameof(CanGoToNextStep));
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            foreach (var program in Programs)
            {
                program.OnLanguageChanged();
            }
        }
    }
}
