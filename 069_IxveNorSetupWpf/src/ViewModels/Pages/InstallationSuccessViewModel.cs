/*
 * Final page of a completed run. BuildInstalledProgramsList turns the packages selected in the
 * runtime configuration into InstalledProgramViewModel rows, ordered by their configured position,
 * each with an icon, a localized name and the installed version. OpenProtocoll opens the log file
 * and CloseCommand closes the main window.
 */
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
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Wpf.ViewModels.Controls;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// Last page after a complete installation: the installed programs and the protocol.
    /// </summary>
    public class InstallationSuccessViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IUserProtocollLogger UserProtocollLogger { get; }
        private IExternProgramsManager ExternProgramsManager { get; }
        private ILogger Logger { get; }

        public ObservableCollection<IInstalledProgram> InstalledPrograms { get; } = new ObservableCollection<IInstalledProgram>();

        public ICommand CloseCommand { get; }

        public InstallationSuccessViewModel(ILogger logger, ISetupRuntimeConfiguration configuration, IRuntimeInformations runtimeInformations,
            IUserProtocollLogger userProtocollLogger, IExternProgramsManager externProgramsManager)
        {
            Logger = logger;
            RuntimeConfiguration = configuration;
            RuntimeInformations = runtimeInformations;
            UserProtocollLogger = userProtocollLogger;
            ExternProgramsManager = externProgramsManager;
            // Null-conditional: nothing happens when the application has no main window.
            CloseCommand = new RelayCommand(o => Application.Current.MainWindow?.Close());
        }

        /// <summary>
        /// The chosen programs with the version the setup installed, in the order of the product
        /// list.
        /// </summary>
        public async Task<bool> BuildInstalledProgramsList()
        {
            // Clearing first lets the list be rebuilt on a repeated call without duplicate rows.
            InstalledPrograms.Clear();
            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            var icons = RuntimeConfiguration.GetIcons();
            var localization = RuntimeInformations.GetLocalizationName();
            var programs = new List<(double Position, InstalledProgramViewModel Program)>();
            foreach (var package in RuntimeConfiguration.GetSelectedPackageSettings())
            {
                // A Position that does not parse leaves position 0, so such a package sorts before
                // every positive position; the raw string is still kept in Order.
                double.TryParse(package.Configuration.Position, out double position);
                // The name falls back from the display name for the runtime localization to the
                // first display name, then to the package type; ExtraInfoText shows the package
                // version derived from the setup's version.
                programs.Add((position, new InstalledProgramViewModel
                {
                    Icon = icons.GetBitmapWithPath(package.Configuration.Icon),
                    Name = (package.Configuration.DisplayNames.FirstOrDefault(x => x.Key == localization) ?? package.Configuration.DisplayNames.FirstOrDefault())?.Value ?? package.Type,
                    ExtraInfoText = Uebersetzung.FormatTT("Version {0}", package.Version(setupConfig.Version).ToShortString()),
                    ShowStatusLabel = true,
                    Order = package.Configuration.Position
                }));
            }

            // OrderBy is stable, so equal positions keep the order GetSelectedPackageSettings
            // returned; positions "3", "1" and "x" give the order x (0), 1, 3.
            var ordered = programs.OrderBy(x => x.Position).Select(x => x.Program).ToList();
            foreach (var program in ordered)
            {
                // Compared by reference, so only the final row gets true.
                program.IsLastProduct = ordered.Last() == program;
                InstalledPrograms.Add(program);
            }

            Logger.LogDebug("{count} installierte Programme angezeigt", InstalledPrograms.Count);
            // Everything above runs synchronously; Task.Yield only makes the rest complete
            // asynchronously, and the result is always true.
            await Task.Yield();
            return true;
        }

        public void OpenProtocoll()
        {
            ExternProgramsManager.OpenFile(UserProtocollLogger.GetProtocollPath());
        }
    }
}
