/*
 * Builds the list of installed packages and features the user can choose to remove, then hands the
 * choice to the next step. LoadPrograms filters the setup's packages by their visibility condition
 * and falls back to all packages for an independent module setup. It wraps each package and each
 * of its configured features in a ProgramSelectionViewModel, keeps only installed ones, sorts them
 * by Position and flags the last. Every checkbox change re-announces CanExecuteUninstall.
 * UninstallCommand stores the selected Ids in the runtime configuration and moves on to the
 * open-process check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Translation.Text;
using IxveNor.Uninstaller.Wpf.Manager;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class UninstallProgramViewModel : BaseViewModel
    {
        #region Properties

        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        /// <summary>
        /// Filled only by LoadPrograms, which appends to it without clearing it first.
        /// </summary>
        public ObservableCollection<IProgramSelection> Programs { get; } = new ObservableCollection<IProgramSelection>();
        private IRuntimeVariablesManager RuntimeVariablesManager { get;  }
        private ILogger Logger { get; }
        private IAppManager AppManager { get; }

        #endregion

        #region Constructor

        public UninstallProgramViewModel(IAppManager appManager, ILogger logger,
            IRuntimeInformations runtimeInformations, IUninstallRuntimeConfiguration uninstallRuntimeConfiguration, IRuntimeVariablesManager runtimeVariablesManager)
        {
            Logger = logger;
            AppManager = appManager;
            // The predicate always returns true, so the rule in CanExecuteUninstall is not applied
            // by the command itself.
            UninstallCommand = new RelayCommand(UninstallExecute,
                parameter => true);
            SelectAllCommand = new RelayCommand(SelectAllExecute);
            DeselectAllCommand = new RelayCommand(DeselectAllExecute);
            GoBackToInstallationsCommand = new RelayCommand(GoBackToInstallationsExecute);

            RuntimeConfiguration = uninstallRuntimeConfiguration;
            RuntimeInformations = runtimeInformations;
            // Handed to every ProgramSelectionViewModel, so each checkbox change reaches
            // ProgramSelectionChangedExecute.
            SelectedProgramCheckedChangedCommand = new RelayCommand(ProgramSelectionChangedExecute);
            RuntimeVariablesManager = runtimeVariablesManager;
        }

        #endregion

        #region Commands

        public ICommand UninstallCommand { get; }

        public ICommand SelectAllCommand { get; }

        public ICommand DeselectAllCommand { get; }

        public ICommand GoBackToInstallationsCommand { get; }

        public ICommand SelectedProgramCheckedChangedCommand { get; }

        #endregion

        #region Methods

        public async Task<bool> LoadPrograms()
        {
            Logger.LogInformation("Lade deinstallierbare Programme");
            var list = new List<IProgramSelection>();
            var productsInformationList = RuntimeConfiguration.GetInstallationInformation();
            // The installer setup is picked by the instance number of the current installation.
            var configurationSetup = RuntimeConfiguration.GetInstallerSetup(productsInformationList.InstanceNumber);
            var icons = RuntimeConfiguration.GetIcons();
            var setupVariables = RuntimeConfiguration.GetSetupVariables();

            // Deferred query: each package's condition is checked against the global setup
            // variables plus the package's own variables, with null counted as none; Any and the
            // foreach below each evaluate it again.
            var packagesToCheck = configurationSetup.Packages
                .Where(x => RuntimeVariablesManager.ConditionMet(x.GetVisibleInProductsList(), setupVariables.Concat(x.Variables ?? []), false));

            if (!packagesToCheck.Any())
            {
                // When no package passes the filter, only an independent module setup falls back
                // to the full package list; otherwise the list stays empty.
                if (productsInformationList.IsIndependentModuleSetup == true)
                {
                    packagesToCheck = configurationSetup.Packages;
                }
            }
            
            foreach (var program in packagesToCheck)
            {
                var programIcon = icons.GetBitmapWithPath(program.Configuration.Icon);
                // A package absent from the installation information gets a placeholder with
                // IsInstalled false, so it is logged and left out.
                var productInfo =
                    productsInformationList.Packages.FirstOrDefault(x => x.Id == program.Type)
                    ?? new PackageInfo
                    {
                        Id = program.Type,
                        IsInstalled = false,
                        IsVisible = true
                    };


                var programSelectionViewModel = new ProgramSelectionViewModel(program,
                    productInfo,
                    programIcon,
                    SelectedProgramCheckedChangedCommand, RuntimeInformations);
                if (productInfo.IsInstalled)
                {
                    Logger.LogInformation("Füge deinstallierbares Programm hinzu: {type}", program.Type);
                    list.Add(programSelectionViewModel);
                }
                else
                {
                    Logger.LogInformation("Programm wird nicht angezeigt da nicht installiert: {type}", program.Type);
                }

                // Features are looked at even when their parent is not installed; a feature name
                // with no package of that Type is skipped.
                foreach (var featureName in program.Configuration.Features)
                {
                    var featureProgram = configurationSetup.Packages
                        .FirstOrDefault(x => x.Type == featureName);
                    if (featureProgram != null)
                    {
                        // A placeholder feature carries the setup's overall version string, which
                        // the package placeholder above does not set.
                        var featureProductInfo =
                            productsInformationList.Packages.FirstOrDefault(x => x.Id == featureName)
                            ?? new PackageInfo
                            {
                                Id = featureName, IsInstalled = false, IsVisible = true,
                                VersionString = productsInformationList.Version.ToString()
                            };

                        var featureIcon = icons.GetBitmapWithPath(featureProgram.Configuration.Icon);
                        var featureProgramSelectionViewModel =
                            new ProgramSelectionViewModel(featureProgram, featureProductInfo,
                                featureIcon, SelectedProgramCheckedChangedCommand, RuntimeInformations);

                        // The parent's Position goes to SetFeaturePosition only when the parent
                        // itself is listed; otherwise the feature keeps its own.
                        if (productInfo.IsInstalled)
                        {
                            featureProgramSelectionViewModel.SetFeaturePosition(programSelectionViewModel.Position);
                        }

                        if (featureProductInfo.IsInstalled)
                        {
                            Logger.LogInformation("Füge deinstallierbares Feature Programm hinzu: {type}",
                                featureProgram.Type);
                            list.Add(featureProgramSelectionViewModel);
                        }
                        else
                        {
                            Logger.LogInformation("Feature Programm wird nicht angezeigt da nicht installiert: {type}",
                                featureProgram.Type);
                        }
                    }
                }
            }

            // OrderBy is stable, so items with the same Position keep the order they were added
            // in, for example a parent before its features.
            var orderedList = list.OrderBy(x => x.Position);
            foreach (var productSelection in orderedList)
            {
                // Only the final item in sort order gets IsLastProduct true; an empty list sets
                // nothing.
                productSelection.IsLastProduct = orderedList.Last() == productSelection;
                Programs.Add(productSelection);
            }

            // Announced after filling, since the selectable items have just changed.
            OnPropertyChanged(nameof(CanExecuteUninstall));
            // Keeps the method asynchronous; the result is always true.
            await Task.Yield();
            return true;
        }

        public bool CanExecuteUninstall
        {
            get
            {
                // Needs at least one selected item whose planned action can change; selected items
                // that are fixed do not count, and an empty list gives false.
                if (Programs.Where(x => x.PlannedActionCanBeChanged).Any(x => x.IsSelected) == false)
                {
                    return false;
                }

                return true;
            }
        }

        private void ProgramSelectionChangedExecute(object parameter)
        {
            OnPropertyChanged(nameof(CanExecuteUninstall));
        }

        public string UninstallPath
        {
            get
            {
                var info = RuntimeConfiguration.GetInstallationInformation();
                // IsWorkplaceInstallation is nullable and only true counts; for example server
                // true and workplace null gives the plain server text, and server false always
                // gives the workplace text.
                var installationType = info.IsServerInstallation
                    ? (info.IsWorkplaceInstallation == true
                        ? Uebersetzung.TT("Server + Arbeitsplatzinstallation")
                        : Uebersetzung.TT("Serverinstallation"))
                    : Uebersetzung.TT("Arbeitsplatzinstallation");
                // Two lines: the installation path, then the installation type.
                return string.Join(Environment.NewLine, info.Installationspath, installationType);
            }
        }

        private void UninstallExecute(object parameter)
        {
            // Takes every selected item, including fixed ones that CanExecuteUninstall ignores.
            RuntimeConfiguration.SetSelectedProgramIds(Programs.Where(x => x.IsSelected).Select(x => x.Id));
            AppManager.NavigateTo<CheckOpenProcessesViewModel>();
        }

        private void DeselectAllExecute(object parameter)
        {
            // Fixed items keep their state; only changeable ones are cleared, as in
            // SelectAllExecute below.
            foreach (var program in Programs.Where(x => x.PlannedActionCanBeChanged))
            {
                program.IsSelected = false;
            }
        }

        private void SelectAllExecute(object parameter)
        {
            foreach (var program in Programs.Where(x => x.PlannedActionCanBeChanged))
            {
                program.IsSelected = true;
            }
        }

        private void GoBackToInstallationsExecute(object parameter)
        {
            AppManager.NavigateTo<UninstallInstanceViewModel>();
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Forwards the language change to each listed item so their texts update too.
            foreach (var programSelectionViewModel in Programs)
            {
                programSelectionViewModel.OnLanguageChanged();
            }
        }
        #endregion
    }
}
