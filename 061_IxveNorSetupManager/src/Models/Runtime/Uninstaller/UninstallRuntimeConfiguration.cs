/*
 * Holds the state of one uninstall run: the installations read from the uninstaller's store, the
 * one the user chose, and values derived from it on demand.
 * LoadInstallationsFromUninstallerDatabase comes first.
 * ValidateInstallationsFromUninstallerDatabase then drops entries whose instance number is no
 * longer in the registry. After SetInstallationToUninstall, GetSetupConfiguration,
 * GetInstallationOptions and GetSetupVariables build and cache values for that installation.
 * SetSelectedProgramIds narrows GetAllPackagesToUninstall to the chosen package types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Manager.Models.Runtime.Uninstaller
{
    /// <inheritdoc cref="IUninstallRuntimeConfiguration"/>
    /// <remarks>
    /// An installation's setup is the last installed setup configuration with the packages stored
    /// for that installation's instance number.
    /// </remarks>
    public class UninstallRuntimeConfiguration : IUninstallRuntimeConfiguration
    {
        private ILogger Logger { get; }
        private IUninstallInformationsManager UninstallInformationsManager { get; }
        private IRegistryManager RegistryManager { get; }
        private IFileSystemManager FileSystemManager { get; }
        private IRuntimeInformations RuntimeInformations { get; }

        /// <summary>
        /// Starts as an empty list, so GetInstallations before loading gives no entries rather than
        /// null.
        /// </summary>
        private List<InstallationInformation> Installations { get; set; } = new List<InstallationInformation>();
        private InstallationInformation SelectedInstallation { get; set; }
        /// <summary>
        /// Cached by GetSetupConfiguration; SetInstallationToUninstall clears it so the cache is
        /// rebuilt for a new choice.
        /// </summary>
        private InstallerSetup SetupConfig { get; set; }
        private List<Icon> Icons { get; set; }
        /// <summary>
        /// Cached by GetInstallationOptions and cleared together with SetupConfig.
        /// </summary>
        private IInstallationOptions InstallationOptions { get; set; }
        private List<string> SelectedProgramIdentifiers { get; } = new List<string>();
        private bool UninstallationWasCanceledByUserFlag { get; set; }

        public UninstallRuntimeConfiguration(ILogger logger, IUninstallInformationsManager uninstallInformationsManager, IRegistryManager registryManager,
            IFileSystemManager fileSystemManager, IRuntimeInformations runtimeInformations)
        {
            Logger = logger;
            UninstallInformationsManager = uninstallInformationsManager;
            RegistryManager = registryManager;
            FileSystemManager = fileSystemManager;
            RuntimeInformations = runtimeInformations;
        }

        public async Task<bool> LoadInstallationsFromUninstallerDatabase()
        {
            // Replaces any list from an earlier call.
            Installations = (await UninstallInformationsManager.LoadInstallations()).ToList();
            foreach (var installation in Installations)
            {
                // The stored files are relative to the installation and app data paths.
                foreach (var package in installation.Packages ?? new List<PackageInfo>())
                {
                    package.SetInstallationpaths(installation.Installationspath, installation.AppDataPath);
                }
            }

            return true;
        }

        public async Task<bool> ValidateInstallationsFromUninstallerDatabase()
        {
            await Task.Yield();
            // Used for installations that stored no registry key name of their own.
            var lastRegistryKeyName = UninstallInformationsManager.GetLastInstallationConfig()?.RegistryKeyName;
            // Loops over a copy, because entries are removed from Installations inside the loop.
            foreach (var installation in Installations.ToList())
            {
                var registryKeyName = installation.SetupRegistryKeyName ?? lastRegistryKeyName;
                // The registry gives full key paths, so the last segment is the instance number;
                // for example, ...\Client\2 gives "2". The comparison is ordinal on strings, so
                // "02" does not match "2".
                var instanceNumbers = RegistryManager.GetInstallationRegistryKeys(registryKeyName).Select(x => x.Name?.Split('\\').Last());
                if (!instanceNumbers.Contains(installation.InstanceNumber))
                {
                    Logger.LogInformation("Die Installation {number} in '{path}' steht nicht mehr in der Registry und wird nicht angeboten", installation.InstanceNumber, installation.Installationspath);
                    // A removed installation is no longer returned by GetInstallations.
                    Installations.Remove(installation);
                }
            }

            return true;
        }

        public IEnumerable<InstallationInformation> GetInstallations()
        {
            return Installations;
        }

        public InstallerSetup GetInstallerSetup(string instanceNumber)
        {
            var setup = UninstallInformationsManager.GetLastInstallationConfig();
            var packages = UninstallInformationsManager.LoadInstallationPackageConfigurations(instanceNumber);
            // When the store has no packages for this instance, the setup keeps the packages it
            // was loaded with.
            if (setup != null && packages != null)
            {
                setup.Packages = packages.ToList();
            }

            return setup;
        }

        public void SetInstallationToUninstall(InstallationInformation installation)
        {
            Logger.LogInformation("Installation zur Deinstallation ausgewählt: {installation}", installation);
            SelectedInstallation = installation;
            // Setup, options and selection belong to the installation and are rebuilt for it.
            SetupConfig = null;
            InstallationOptions = null;
            SelectedProgramIdentifiers.Clear();
        }

        public void SetSelectedProgramIds(IEnumerable<string> programIdentifiers)
        {
            SelectedProgramIdentifiers.Clear();
            // Replaces the earlier selection. Duplicates are kept, and a null argument makes
            // AddRange throw.
            SelectedProgramIdentifiers.AddRange(programIdentifiers);
        }

        public IEnumerable<PackageSettings> GetAllPackagesToUninstall()
        {
            // A package is selected when its Type equals one of the identifiers, compared
            // case-sensitively. The order follows the setup's package list.
            return GetSetupConfiguration().Packages.Where(x => SelectedProgramIdentifiers.Contains(x.Type)).ToList();
        }

        public void SetUninstallationWasCanceledByUser()
        {
            Logger.LogInformation("Die Deinstallation wurde vom Benutzer abgebrochen");
            UninstallationWasCanceledByUserFlag = true;
        }

        /// <summary>
        /// The chosen installation's setup; before one is chosen the last installed setup
        /// configuration.
        /// </summary>
        public InstallerSetup GetSetupConfiguration()
        {
            // Computed once and then cached until SetInstallationToUninstall clears it. A null
            // result is looked up again on the next call.
            SetupConfig ??= SelectedInstallation == null
                ? UninstallInformationsManager.GetLastInstallationConfig()
                : GetInstallerSetup(SelectedInstallation.InstanceNumber);
            return SetupConfig;
        }

        public List<Icon> GetIcons()
        {
            // Loaded once from the store; a null result is retried on the next call.
            Icons ??= UninstallInformationsManager.GetIcons();
            return Icons;
        }

        public InstallationInformation GetInstallationInformation()
        {
            return SelectedInstallation;
        }

        /// <summary>
        /// The options the chosen installation was made with.
        /// </summary>
        public IInstallationOptions GetInstallationOptions()
        {
            // Gives null while no installation is chosen, and the cached object after the first
            // build.
            if (InstallationOptions != null || SelectedInstallation == null)
            {
                return InstallationOptions;
            }

            InstallationOptions = new InstallationOptions
            {
                ShouldCreateDesktopIcons = SelectedInstallation.ShouldCreateDesktopIcons,
                ShouldCreateProgramIcons = SelectedInstallation.ShouldCreateStartMenuIcons,
                ShouldRegisterAsProgramsComServer = SelectedInstallation.ShouldRegisterComServer,
                IsServerInstallation = SelectedInstallation.IsServerInstallation,
                IsWorkplaceInstallation = SelectedInstallation.IsWorkplaceInstallation,
                CreateSystemRestorePoint = SelectedInstallation.CreateSystemRestorePoint,
                SqlInstanceName = SelectedInstallation.SqlInstanceName,
                IniFileDirectory = new ComparablePath()
            };
            // Only the main installation path is recorded, as a plain string.
            InstallationOptions.InstallationsPath.Add(new InstallationPath { Path = SelectedInstallation.InstallationspathAsString });
            return InstallationOptions;
        }

        /// <summary>
        /// The special folders and the standard variables the chosen installation gives.
        /// </summary>
        public IEnumerable<Variable> GetSetupVariables()
        {
            var variables = new List<Variable>();
            // One directory variable per special folder; for example, Desktop gives the name
            // "SpecialFolder.Desktop".
            foreach (Environment.SpecialFolder folder in Enum.GetValues(typeof(Environment.SpecialFolder)))
            {
                var folderPath = FileSystemManager.GetSpecialFolderPath(folder)?.NormalizedPath;
                variables.Add(new Variable { Name = "SpecialFolder." + Enum.GetName(typeof(Environment.SpecialFolder), folder), Value = folderPath, Result = folderPath, IsDirectory = true });
            }

            var installation = GetInstallationInformation();
            var options = GetInstallationOptions();
            // The interpolation turns the RuntimeVariables value into its enum name, which becomes
            // the variable's name.
            Action<RuntimeVariables, string, bool> add = (name, value, isDirectory) => variables.Add(new Variable { Name = $"{name}", Value = value, Result = value, IsDirectory = isDirectory });

            // Always the 32-bit Program Files folder, whatever the value of SetupStandardIs64Bit.
            add(RuntimeVariables.SetupStandardProgramFilesPath, FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.ProgramFilesX86).NormalizedPath, true);
            add(RuntimeVariables.SetupStandardIs64Bit, Environment.Is64BitOperatingSystem ? "true" : "false", false);
            add(RuntimeVariables.SetupStandardLanguage, RuntimeInformations.GetLocalizationName(), false);
            add(RuntimeVariables.SetupStandardLanguageIdentifier, RuntimeInformations.GetLanguageIdentifier(), false);
            add(RuntimeVariables.SetupStandardProcessId, Process.GetCurrentProcess().Id.ToString(), false);
            // Once an installation is chosen, GetInstallationOptions above has built options for
            // it, so options is not null here.
            if (installation != null)
            {
                add(RuntimeVariables.SetupStandardInstallationPath, options.InstallationsPath.First(x => x.IsMainPath).Path, true);
                add(RuntimeVariables.SetupStandardAppDataPath, installation.AppDataPathAsString, true);
                add(RuntimeVariables.SetupStandardInstallationVersion, installation.VersionString ?? string.Empty, false);
                add(RuntimeVariables.SetupStandardIsServerInstallation, options.IsServerInstallation ? "true" : "false", false);
                // IsWorkplaceInstallation can be null, which gives "false" just as false does.
                add(RuntimeVariables.SetupStandardIsWorkplaceInstallation, options.IsWorkplaceInstallation == true ? "true" : "false", false);
                add(RuntimeVariables.SetupStandardIconDesktop, options.ShouldCreateDesktopIcons ? "true" : "false", false);
                add(RuntimeVariables.SetupStandardIconProgramm, options.ShouldCreateProgramIcons ? "true" : "false", false);
                add(RuntimeVariables.SetupStandardSqlInstanceName, options.SqlInstanceName, false);
            }

            return variables;
        }
    }
}
