/*
 * Holds the installer's state for one setup run. This state covers the setup configuration and
 * icons, loaded lazily from the LiteDB manager, the command-line options, the exit code and cancel
 * flags. It also holds the installations found on the machine, the chosen installation and the
 * chosen product types. LoadInstallations reads installation registry keys, prunes stale ones, and
 * then merges numbered instances, single-product installations and legacy Inno Setup installations
 * into one list. GetInstallationOptions builds options once per selection, and
 * CalculateVariablePaths then adds per-package directory paths resolved against GetSetupVariables.
 * ReadOptionsFromInifileData runs that same pipeline unattended from an INI file and can pass
 * server settings as JSON to the CreateMemoryMappedFile action.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IniParser.Model;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Translation.Text;
using System.Text.Json;
using ISetupRuntimeConfiguration = IxveNor.Setup.Manager.Interfaces.Runtime.Installer.ISetupRuntimeConfiguration;

namespace IxveNor.Setup.Manager.Models.Runtime.Installer;

/// <inheritdoc cref="IxveNor.Setup.Manager.Interfaces.Runtime.Installer.ISetupRuntimeConfiguration"/>
public class SetupRuntimeConfiguration : ISetupRuntimeConfiguration
{
    private ILogger Logger { get; }
    private IUserProtocollLogger UserProtocollLogger { get; }

    /// <summary>
    /// Source of the setup configuration and icons; both are read once and then cached in
    /// SetupConfig and Icons.
    /// </summary>
    private IInstallationLiteDbManager LiteDbManager { get; }
    private IRegistryManager RegistryManager { get; }
    private IFileSystemManager FileSystemManager { get; }
    private ILegacyManager LegacyManager { get; }


    /// <inheritdoc />
    public Action<string, string> CreateMemoryMappedFile { get; private set; }




    /// <summary>
    /// Null until the first GetSetupConfiguration call; afterwards every caller shares this one
    /// object, so changes made to it persist for the rest of the run.
    /// </summary>
    private InstallerSetup? SetupConfig { get; set; }
    private List<Icon>? Icons { get; set; }
    /// <summary>
    /// Holds the enum's default value until SetExitCode is called.
    /// </summary>
    private ExitCode ExitCode { get; set; }
    private IEnumerable<string> NotParsedCommandLineArguments { get; set; }
    /// <summary>
    /// Set by SetCommandLineOptions; GetLogLevel dereferences it without a null check, so it must
    /// be assigned before the log level is asked for.
    /// </summary>
    private Arguments.InstallerArguments Options { get; set; }

    /// <summary>
    /// Filled by LoadInstallations and never cleared in this class; entries are matched by
    /// installation path to avoid adding the same folder twice.
    /// </summary>
    private List<InstallationInformation> Installations { get; set; } = new();
    private InstallationInformation? SelectedInstallation { get; set; }

    /// <summary>
    /// Package types (and extern product names) the user or the INI file picked;
    /// GetSelectedPackageSettings matches them against PackageSettings.Type.
    /// </summary>
    private List<string> SelectedProgramIdentifiers { get; set; } = new();

    /// <summary>
    /// Cache for GetInstallationOptions; SetUpdateInstallation sets it back to null so the next
    /// call rebuilds options for the new selection.
    /// </summary>
    private IInstallationOptions? InstallationOptions { get; set; }

    private IRuntimeVariablesManager RuntimeVariablesManager { get; set; }
    private IRuntimeInformations RuntimeInformations { get; set; }

    /// <summary>
    /// Packages taken from single-product installations by AddSingleInstanceInstallations, with
    /// their paths set to that product's own folder.
    /// </summary>
    private readonly List<PackageInfo> _singleInstancePackages;
    private IInstallationInformationManger InstallationInformationManger { get; set; }
    private IIniFileManager IniFileManager { get; set; }

    /// <summary>
    /// Set both by SetInstallationWasCanceledByUser and by SetInstallationWasCanceled; the second
    /// also sets the general cancel flag below.
    /// </summary>
    private bool InstallationWasCanceledByUserFlag { get; set; }
    private bool InstallationWasCanceledFlag { get; set; }

    /// <inheritdoc />
    public SetupRuntimeConfiguration(ILogger logger, IUserProtocollLogger userProtocollLogger, IInstallationLiteDbManager installationLiteDbManager, IRegistryManager registryManager,
        IFileSystemManager fileSystemManager, ILegacyManager legacyManager, IRuntimeVariablesManager runtimeVariablesManager, IRuntimeInformations runtimeInformations,
        IInstallationInformationManger installationInformationManger, IIniFileManager iniFileManager)
    {
        this.LiteDbManager = installationLiteDbManager;
        this.Logger = logger;
        this.UserProtocollLogger = userProtocollLogger;
        this.RegistryManager = registryManager;
        this.FileSystemManager = fileSystemManager;
        this.LegacyManager = legacyManager;
        this.RuntimeVariablesManager = runtimeVariablesManager;
        RuntimeInformations = runtimeInformations;
        this.InstallationInformationManger = installationInformationManger;
        this.IniFileManager = iniFileManager;

        // Created here rather than on declaration; it is the only collection in the class that is
        // readonly.
        this._singleInstancePackages = new List<PackageInfo>();
    }




    /// <inheritdoc />
    public InstallerSetup GetSetupConfiguration()
    {
        // Only the first call reads the database; later calls return the cached object.
        this.SetupConfig ??= this.LiteDbManager.GetSetupConfiguration();
        return this.SetupConfig;
    }

    /// <inheritdoc />
    public List<Icon> GetIcons()
    {
        // The icon set is chosen by the language code of the setup configuration and is cached
        // after the first load, so later language changes do not reload it.
        this.Icons ??= this.LiteDbManager.GetIcons(this.GetSetupConfiguration().LanguageSettings.Kuerzel);
        return this.Icons;
    }

    public ExitCode GetExitCode()
    {
        return this.ExitCode;
    }

    /// <inheritdoc />
    public void SetExitCode(ExitCode exitCode)
    {
        // Logs both the numeric value and the enum name, e.g. "Setze Exitcode auf 0('...')".
        this.Logger.LogInformation("Setze Exitcode auf {code}('{exitCode}')", (int)exitCode, exitCode);
        this.ExitCode = exitCode;
    }

    /// <inheritdoc />
    public void SetNotParsedCommandLineArguments(IEnumerable<string> args)
    {
        this.NotParsedCommandLineArguments = args;
        // Only non-empty argument lists are logged, joined with single spaces.
        if (this.NotParsedCommandLineArguments.Any())
            this.Logger.LogInformation("Nicht automatisch auswertbare Startparameter gefunden: {param}",
                string.Join(" ", this.NotParsedCommandLineArguments));
    }

    /// <inheritdoc />
    public void SetCommandLineOptions(Arguments.InstallerArguments options)
    {
        this.Options = options;
    }

    public LogLevel GetLogLevel()
    {
        // The LogDebug option switches the level to Debug; otherwise Information is used.
        return this.Options.LogDebug ? LogLevel.Debug : LogLevel.Information;
    }

    /// <inheritdoc />
    public Arguments.InstallerArguments GetStartparameter()
    {
        return this.Options;
    }

    /// <summary>
    /// Order matters: the registry list is pruned first, numbered instances must exist before
    /// single-product packages are merged into them, and legacy installations come last so their
    /// path check sees all others. The result is always true.
    /// </summary>
    public async Task<bool> LoadInstallations()
    {
        this.Logger.LogDebug("Ermittle Installationen");
        var installationsInRegistry = await this.ReadInstallationsFromRegistry();
        await this.AddNumberedInstances(installationsInRegistry);
        await this.AddSingleInstanceInstallations(installationsInRegistry);
        this.AddLegacyInnoSetupCobraInstallation();
        return true;
    }

    /// <inheritdoc />
    public IEnumerable<InstallationInformation> GetInstallations()
    {
        return this.Installations;
    }

    /// <inheritdoc />
    public void SetUpdateInstallation(InstallationInformation? installation, bool resetPackagesToInstall = true)
    {
        // Selecting a new installation, or null for a fresh install, invalidates cached options
        // and by default the chosen products.
        this.Logger.LogInformation("Installation ausgewählt: {param}", installation);
        this.SelectedInstallation = installation;
        // Forces GetInstallationOptions to rebuild from this installation on its next call.
        this.InstallationOptions = null;

        if (installation != null)
        {
            // When the setup does not allow workplace installations, every chosen installation is
            // treated as both server and workplace.
            if (!this.GetSetupConfiguration().WorkplaceInstallationIsPossible)
            {
                installation.IsWorkplaceInstallation = true;
                installation.IsServerInstallation = true;
            }
            else if (installation.IsWorkplaceInstallation == null)
            {
                // Only an undecided installation (workplace flag null) is changed: an automatic
                // install path or a non-server installation makes it workplace-only. Example: null
                // workplace, server true, no automatic path leaves both flags as they are.
                if (!string.IsNullOrEmpty(this.GetStartparameter()?.AutomaticInstallationInstallPath)
                    || !installation.IsServerInstallation)
                {
                    installation.IsServerInstallation = false;
                    installation.IsWorkplaceInstallation = true;
                }
            }
        }
        // Pass false to keep the current product selection, e.g. when the same installation is
        // re-selected.
        if (resetPackagesToInstall)
        {
            this.SelectedProgramIdentifiers.Clear();
        }
    }

    /// <inheritdoc />
    public InstallationInformation? GetInstallationInformation()
    {
        return this.SelectedInstallation;
    }


    #region Load Installations
    /// <returns>Liste aller Registryschlüssel</returns>
    private async Task<List<SetupRegistryEntry>> ReadInstallationsFromRegistry()
    {
        // Each returned key carries its full registry name, install path and install date.
        var installations = this.RegistryManager.GetInstallationRegistryKeys(this.GetSetupConfiguration()
            .RegistryKeyName);
        var installationsInRegistry = new List<SetupRegistryEntry>();
        foreach (var installation in installations)
        {
            var installationInRegistry = new SetupRegistryEntry();
            try
            {
                installationInRegistry.RegistryPath = installation.Name;
                // The last path segment is the key name, e.g. "...\\3" gives "3" and instance
                // number 3; a non-numeric name such as a product name leaves the instance number
                // unset.
                installationInRegistry.RegistryKeyName = installationInRegistry.RegistryPath.Split('\\').Last();
                if (int.TryParse(installationInRegistry.RegistryKeyName, out var result))
                {
                    installationInRegistry.InstanceNumber = result;
                }

                // Appends a trailing backslash, e.g. "C:\App" becomes "C:\App\"; a null path is
                // not changed here.
                if (installation.Installationspfad?.EndsWith("\\") == false)
                {
                    installation.Installationspfad += "\\";
                }

                installationInRegistry.InstallationPath =
                    new ComparablePath(installation.Installationspfad!);
                installationInRegistry.LastInstallationAt = installation.Installationsdatum;
            }
            catch (Exception e)
            {
                // A failure on one key is logged and only that key is skipped; the rest are still
                // read.
                this.Logger.LogError(e, "Fehler beim einlesen der Registryinformationen aus dem Schlüssel '{name}'",
                    installation.Name);
                continue;
            }

            installationsInRegistry.Add(installationInRegistry);
        }

        // The raw list is filtered before it is returned, so callers only see keys that passed
        // every check.
        return await this.RemoveInvalidInstallations(installationsInRegistry);
    }

    private async Task<List<SetupRegistryEntry>> RemoveInvalidInstallations(
        List<SetupRegistryEntry> installationsInRegistry)
    {
        // Iterates over a snapshot copy so entries can be removed from the original list inside
        // the loop.
        foreach (var installationInRegistry in installationsInRegistry.ToList())
        {
            // Blank paths are dropped without touching the registry, unlike the missing-folder
            // cases below.
            if (installationInRegistry.InstallationPath.IsEmptyOrWhitespace())
            {
                this.Logger.LogDebug(
                    "Der Installationspfad im Registry-Schlüssel '{path}' ist leer. Der Eintrag wird ignoriert.",
                    installationInRegistry.RegistryPath);
                installationsInRegistry.Remove(installationInRegistry);
                continue;
            }

            // In multi-instance setups a non-numbered key is kept only when its name equals the
            // IndependentProduct name of some package; single-instance setups skip this check.
            if (!this.GetSetupConfiguration().IsSingleInstanceInstallation
                && !installationInRegistry.IsNumberedInstance
                && !this.GetSetupConfiguration().Packages.Any(x =>
                    x.Configuration.IndependentProduct?.Name == installationInRegistry.RegistryKeyName))
            {
                this.Logger.LogDebug(
                    "Der Registryeintrag für eine Einzelinstallation eines Produktes entspricht keinem der enthaltenen Produkte der Installation und wird deshalb ignoriert.");

                installationsInRegistry.Remove(installationInRegistry);
                continue;
            }

            // A key whose folder no longer exists is dropped from the list and also deleted from
            // the registry.
            if (!this.FileSystemManager.DirectoryExists(installationInRegistry.InstallationPath))
            {
                this.Logger.LogDebug("Der Installationspfad '{path}' existiert nicht. Die Installation wird ignoriert.",
                    installationInRegistry.InstallationPath);

                installationsInRegistry.Remove(installationInRegistry);
                // Stale registry keys are deleted by instance number. Non-numbered keys have no
                // number, so their key name is passed instead.
                await this.RegistryManager.RemoveInstallationRegistryKey(
                    this.GetSetupConfiguration().RegistryKeyName, installationInRegistry.IsNumberedInstance ? installationInRegistry.InstanceNumber.ToString() : installationInRegistry.RegistryKeyName);
                continue;
            }

            // Last check, so no continue is needed; a folder without setup information loses its
            // registry key as well.
            if (!await this.InstallationInformationManger.Exists(installationInRegistry.InstallationPath))
            {
                this.Logger.LogDebug(
                    "Die Setupinformationen.info Datei existiert nicht. Die Installation wird ignoriert.");
                installationsInRegistry.Remove(installationInRegistry);
                await this.RegistryManager.RemoveInstallationRegistryKey(
                    this.GetSetupConfiguration().RegistryKeyName, installationInRegistry.IsNumberedInstance ? installationInRegistry.InstanceNumber.ToString() : installationInRegistry.RegistryKeyName);
            }
        }

        return installationsInRegistry;
    }

    private async Task<bool> AddNumberedInstances(List<SetupRegistryEntry> installationsInRegistry)
    {
        // Flattened once; each entry maps an old package id (From) to a new one (To).
        var typeSwitches = this.GetSetupConfiguration().Packages.SelectMany(x => x.TypeSwitch);
        foreach (var installationPath in installationsInRegistry.Where(x => x.IsNumberedInstance)
                     .Select(x => x.InstallationPath))
        {
            var installationInformation = await this.InstallationInformationManger.Read(installationPath);
            // Unreadable information files and paths already present in Installations are skipped.
            if (installationInformation != null &&
                !this.Installations.Any(x => x.Installationspath.IsEqual(installationInformation.Installationspath)))
            {
                // A single-instance setup only accepts single-instance installations with the same
                // name; a multi-instance setup rejects every single-instance installation.
                if (this.GetSetupConfiguration().IsSingleInstanceInstallation)
                {
                    if (!installationInformation.IsSingleInstanceInstallation)
                        continue;
                    if (installationInformation.NameOfSingleInstanceInstallation !=
                        this.GetSetupConfiguration().SingleInstanceName)
                        continue;
                }
                else
                {
                    if (installationInformation.IsSingleInstanceInstallation)
                        continue;
                }

                // Both must hold: the registry path differs from the recorded path and the
                // recorded AppData folder is gone. A moved installation whose old AppData still
                // exists keeps that path.
                if (!installationPath.IsEqual(installationInformation.Installationspath)
                    && !this.FileSystemManager.DirectoryExists(installationInformation.AppDataPath))
                {
                    this.Logger.LogDebug(
                        "Der Pfad zu den Appdata muss angepasst werden. Da das Verzeichnis anscheinend von '{path}' nach '{installationPath}' kopiert wurde.",
                        installationInformation.Installationspath, installationPath);

                    // Appdata pfad muss angepasst werden, da die installation kopiert wurde
                    installationInformation.AppDataPathAsString = this.FileSystemManager.GetAppDataPath(installationPath).NormalizedPath;
                }

                // The registry path wins over the path stored in the information file; package
                // paths are then refreshed from it.
                installationInformation.InstallationspathAsString = installationPath.NormalizedPath;
                foreach (var package in installationInformation.Packages)
                {
                    package.SetInstallationpaths(installationInformation.Installationspath,
                        installationInformation.AppDataPath);
                }

                // Only the first package with the old id is renamed, e.g. a switch From "A" To "B"
                // turns package "A" into "B".
                foreach (var typeSwitch in typeSwitches)
                {
                    var packageWithOldTypeName = installationInformation.Packages.FirstOrDefault(x => x.Id == typeSwitch.From);
                    if (packageWithOldTypeName != null)
                    {
                        packageWithOldTypeName.Id = typeSwitch.To;
                    }
                }
                // A newer installed version is still listed, only flagged as a downgrade.
                if (installationInformation.Version > this.GetSetupConfiguration().Version)
                {
                    installationInformation.WouldBeDowngrade = true;
                }

                // Added only after ids and paths are fixed, so later steps see the corrected data.
                this.Installations.Add(installationInformation);
            }
        }

        return true;
    }

    private async Task<bool> AddSingleInstanceInstallations(List<SetupRegistryEntry> installationsInRegistry)
    {
        // Non-numbered registry entries are single-product installations keyed by product name.
        foreach (var installationEntry in installationsInRegistry.Where(x => !x.IsNumberedInstance))
        {
            var productName = installationEntry.RegistryKeyName;
            if (this.GetSetupConfiguration().Packages.FirstOrDefault(x =>
                    x.Configuration.IndependentProduct?.Name == productName) != null)
            {
                var installation = await this.InstallationInformationManger.Read(installationEntry.InstallationPath);
                if (installation != null)
                {
                    foreach (var package in installation.Packages)
                    {
                        // Each package replaces any same-id package in every loaded installation,
                        // or is appended; all installations then share this same PackageInfo
                        // object.
                        foreach (var packages in this.Installations.Select(x => x.Packages))
                        {
                            packages.RemoveAll(x => x.Id == package.Id);
                            packages.Add(package);
                        }

                        package.SetInstallationpaths(installationEntry.InstallationPath,
                            installationEntry.InstallationPath);
                        // Paths are set before the package is recorded, using the product folder
                        // for both install and AppData path.
                        this._singleInstancePackages.Add(package);
                    }
                }
            }
        }

        return true;
    }

    private void AddLegacyInnoSetupCobraInstallation()
    {
        // Pre-increment below makes the first legacy installation number "100000", the second
        // "100001", and so on.
        var nextInstallationNumber = 99999;
        foreach (var legacyInstallation in this.LegacyManager.FindInnoSetupCobraInstallations())
        {
            // The legacy record points to a path whose directory is used as the installation
            // folder.
            var installationPath = legacyInstallation.Installationspath.GetDirectoryName();

            if (!this.Installations.Any(x => x.Installationspath.Equals(installationPath)))
            {
                // An unparsable legacy version falls back to 0.0.0.0.
                var dcomVersion = new Version(0, 0, 0, 0);
                if (Version.TryParse(legacyInstallation.Version, out var parsedVersion))
                    dcomVersion = parsedVersion;

                // Legacy installations are shown as single-instance installations holding one
                // visible installed package named after the legacy product; any localization other
                // than "CH" becomes "D".
                var installation = new InstallationInformation
                {
                    Installationdate = legacyInstallation.Installationdate,
                    InstallationspathAsString = installationPath.NormalizedPath,
                    AppDataPathAsString = installationPath.NormalizedPath,
                    InstanceNumber = (++nextInstallationNumber).ToString(),
                    VersionString = dcomVersion?.ToString() ?? "0.0.0.0",
                    StandardXmlVersionString = int.MaxValue.ToString(),
                    IsLegacyInstallation = true,
                    IsLegacyCobra = legacyInstallation.IsCobra,
                    IsSingleInstanceInstallation = true,
                    IsSingleInstanceSetup = true,
                    Localization = legacyInstallation.Localization == "CH" ? "CH" : "D",
                    Packages = new List<PackageInfo>
                    {
                        new() { Id = legacyInstallation.ProductName, IsInstalled = true, InternVersionString = legacyInstallation.InternVersion, VersionString = dcomVersion?.ToString() ?? "0.0.0.0", IsVisible = true }
                    }
                };
                this.Logger.LogInformation("Inno-Setupinstallation gefunden: {foundInstallation}", installation);
                this.Installations.Add(installation);
            }
        }
    }
    #endregion Load Installations

    /// <inheritdoc />
    public void SetSelectedProgramIds(IEnumerable<string> programIdentifiers)
    {
        // Replaces rather than extends the selection, then refreshes paths (a no-op while no
        // options exist).
        this.SelectedProgramIdentifiers.Clear();
        this.SelectedProgramIdentifiers.AddRange(programIdentifiers);
        CalculateVariablePaths();
    }

    /// <inheritdoc />
    public IEnumerable<PackageSettings> GetSelectedPackageSettings()
    {
        // Deferred query: it reads SelectedProgramIdentifiers at enumeration time, not at call
        // time.
        return this.GetSetupConfiguration().Packages
            .Where(x => this.SelectedProgramIdentifiers.Contains(x.Type));
    }

    /// <inheritdoc />
    public IEnumerable<PackageSettings> GetAllPackagesToInstall()
    {
        // Each selected package is followed by its implicit requirements; the final Distinct
        // removes packages reached through more than one path.
        var packagesToInstall = this.GetSelectedPackageSettings().ToList();
        var otherPackages = new List<PackageSettings>();

        var setupVariables = this.GetSetupVariables();

        foreach (var package in packagesToInstall)
        {
            otherPackages.Add(package);
            otherPackages.AddRange(this.GetFeaturesAndRequiredPackage(package, setupVariables).Distinct());
        }

        return otherPackages.Distinct();
    }


    /// <summary>
    /// Walks Requires depth first and collects required packages that are not independent products
    /// and whose visibility condition is false, i.e. requirements the user cannot pick, which
    /// therefore must be installed implicitly. Unknown type names are ignored. A chain A→B→C adds B
    /// and then C.
    /// </summary>
    private IEnumerable<PackageSettings> GetFeaturesAndRequiredPackage(PackageSettings package,
        IEnumerable<Variable> setupVariables)
    {
        var list = new List<PackageSettings>();

        foreach (var reqType in package.Configuration.Requires ?? new List<string>())
        {
            var require = this.GetSetupConfiguration().Packages.FirstOrDefault(x => x.Type == reqType);
            if (require != null)
            {
                var stringToAnalyse = require.GetVisibleInProductsList();
                var packageVisibleBasedOnOtherValues =
                    this.RuntimeVariablesManager.ConditionMet(stringToAnalyse,
                        setupVariables.Concat(require.Variables ?? new List<Variable>()));
                // Visible or independent requirements are left to the user's own selection and are
                // not added here.
                if (require.Configuration.IndependentProduct == null && !packageVisibleBasedOnOtherValues)
                {
                    list.Add(require);
                    list.AddRange(
                        this.GetFeaturesAndRequiredPackage(require, setupVariables));
                }
            }
        }

        return list;
    }

    /// <inheritdoc />
    public IEnumerable<ExternProduct> GetSelectedExternProducts()
    {
        // Names required by any package that will be installed, so extern products can be pulled
        // in indirectly.
        var requiredByPackagesNames = this.GetAllPackagesToInstall().SelectMany(x => x.Configuration.Requires ?? new List<string>()).Distinct()
            .ToList();
        // An extern product is included when it is mandatory, selected directly, or required by a
        // package being installed.
        return this.GetSetupConfiguration().ExternProducts.Where(x =>
            x.MustBeInstalled || this.SelectedProgramIdentifiers.Contains(x.Name) ||
            requiredByPackagesNames.Contains(x.Name));
    }


    /// <inheritdoc />
    public IInstallationOptions GetInstallationOptions()
    {
        // Built once per selection; SetUpdateInstallation resets the cache.
        if (this.InstallationOptions != null)
            return this.InstallationOptions;

        var installationInformation = this.GetInstallationInformation();
        var setupConfig = this.GetSetupConfiguration();

        // Assigned before anything else, so the nested calls through CalculateVariablePaths and
        // GetSetupVariables get this object back instead of rebuilding it.
        this.InstallationOptions = new InstallationOptions();
        this.InstallationOptions.IniFileDirectory = new ComparablePath();
        this.InstallationOptions.SqlInstanceName = setupConfig.DatabaseSettings?.StandardInstance;
        this.InstallationOptions.SqlPassword = setupConfig.DatabaseSettings?.StandardPassword;
        // Fixed string defaults that the INI SqlServer section can override.
        this.InstallationOptions.SqlLogin = "0";
        this.InstallationOptions.SqlUserName = setupConfig.DatabaseSettings?.StandardUserName;
        this.InstallationOptions.SqlSingleUserMode = "1";

        // No installation selected means a fresh install, so defaults come from the setup
        // configuration instead of an existing installation.
        if (installationInformation == null)
        {
            var startparameter = this.GetStartparameter();
            this.InstallationOptions.ShouldCreateDesktopIcons = true;
            this.InstallationOptions.ShouldCreateProgramIcons = true;
            // COM server registration is offered when at least one package is COM-server capable.
            this.InstallationOptions.ShouldRegisterAsProgramsComServer = setupConfig.Packages.Any(x => x.Configuration?.ComServerCapable ?? false);
            this.InstallationOptions.IsServerInstallation = true;
            // Workplace is true only when a workplace installation is not possible, or when an
            // automatic install path is given below.
            this.InstallationOptions.IsWorkplaceInstallation = !setupConfig.WorkplaceInstallationIsPossible;
            if (!string.IsNullOrEmpty(startparameter.AutomaticInstallationInstallPath))
            {
                this.InstallationOptions.IsWorkplaceInstallation = true;
            }
            this.InstallationOptions.CreateSystemRestorePoint = false;
            // Makes sure the list exists before the standard path is added.
            this.InstallationOptions.InstallationsPath ??= new List<IInstallationPath>();


            // The standard path becomes the main installation path that CalculateVariablePaths
            // keeps and GetSetupVariables reads.
            this.InstallationOptions.InstallationsPath.Add(new InstallationPath
            {
                Path = this.GetStandardInstallationPath(setupConfig)
            });
        }
        else
        {
            this.InstallationOptions.ShouldCreateDesktopIcons = installationInformation.ShouldCreateDesktopIcons;
            this.InstallationOptions.ShouldCreateProgramIcons = installationInformation.ShouldCreateStartMenuIcons;
            // An existing choice to register the COM server still needs a COM-capable package in
            // this setup.
            this.InstallationOptions.ShouldRegisterAsProgramsComServer = installationInformation.ShouldRegisterComServer && setupConfig.Packages.Any(x => x.Configuration?.ComServerCapable ?? false);
            this.InstallationOptions.IsServerInstallation = installationInformation.IsServerInstallation;
            this.InstallationOptions.IsWorkplaceInstallation = installationInformation.IsWorkplaceInstallation;
            this.InstallationOptions.CreateSystemRestorePoint = installationInformation.CreateSystemRestorePoint;
            // An installation that has not yet decided on the workplace flag is treated as the
            // first server installation.
            this.InstallationOptions.IsFirstServerInstallation = this.InstallationOptions.IsWorkplaceInstallation == null;

            this.InstallationOptions.InstallationsPath.Add(new InstallationPath
            {
                Path = installationInformation.InstallationspathAsString
            });
        }

        // Runs after InstallationOptions is assigned; its null guard would otherwise make it
        // return at once.
        this.CalculateVariablePaths();

        return this.InstallationOptions;
    }

    /// <summary>
    /// If the configured InstallationPath is itself rooted, Path.Combine returns it unchanged, so
    /// an absolute configured path replaces the drive root.
    /// </summary>
    private string GetStandardInstallationPath(InstallerSetup setupConfig)
    {
        // The path is placed on the drive root of Program Files (x86). For example, with the
        // default name this gives C:\<CompanyName> Software rather than a folder under Program
        // Files. The separator keeps the root legal where Program Files is empty (Mono): there it is "/".
        return
            Path.Combine(
                Path.GetPathRoot(this.FileSystemManager
                    .GetSpecialFolderPath(Environment.SpecialFolder.ProgramFilesX86).NormalizedPath + Path.DirectorySeparatorChar), setupConfig.InstallationPath == null || setupConfig.InstallationPath.IsEmptyOrWhitespace() ? Branding.CompanyName + " Software" : setupConfig.InstallationPath.NormalizedPath);
    }

    /// <inheritdoc />
    public void CalculateVariablePaths()
    {
        // Nothing to do until options exist; SetSelectedProgramIds may run before
        // GetInstallationOptions.
        if (this.InstallationOptions == null)
        {
            return;
        }

        // Drops earlier calculated paths so repeated calls do not pile up entries; only main paths
        // survive.
        this.InstallationOptions.InstallationsPath.RemoveAll(x => x.IsMainPath == false);
        var setupVariables = this.GetSetupVariables();
        // Only packages being installed that have a directory variable changeable at runtime get
        // extra paths.
        foreach (var package in this.GetAllPackagesToInstall().Where(x =>
                     x.Variables != null && x.Variables.Any(y => y.IsDirectory && y.CanBeChangedAtRuntime)))
        {
            // Package variables come before setup variables in the list used for resolving values.
            var variablesToAnalyse = new List<Variable>(package.Variables ?? new List<Variable>());
            variablesToAnalyse.AddRange(setupVariables);

            // Several definitions with the same name are treated as alternatives for one path.
            var variables = package.Variables!.Where(x => x.IsDirectory && x.CanBeChangedAtRuntime).GroupBy(x => x.Name);

            foreach (var variable in variables)
            {
                var displayName = variable.FirstOrDefault()?.DisplayName;
                // Variables without a display name get no path entry.
                if (string.IsNullOrEmpty(displayName))
                {
                    continue;
                }

                var valueFromUser = this.RuntimeVariablesManager.GetValue(variable, variablesToAnalyse);

                // True when the package is an independent product whose condition is not met; such
                // packages always take the calculated path below.
                var packageHasIndependentProduct = package.Configuration.IndependentProduct != null && !this.RuntimeVariablesManager.ConditionMet(package.Configuration.IndependentProduct.Condition, variablesToAnalyse);

                // Wenn kein pfad ausgelesen werden konnte und die Variable noch nicht den Pfad hat, dann uns dieser anhand anderer Variablen berechnet werden. 
                // Wir nutzen die erste Value, welche so keine Variable mehr enthält.
                var useOtherValuesInVariable = false;
                // A "$" means a placeholder stayed unresolved, e.g. "$X\Data"; the value is
                // dropped and the alternatives are tried instead.
                if (valueFromUser.Contains("$") && !packageHasIndependentProduct)
                {
                    valueFromUser = string.Empty;
                    useOtherValuesInVariable = true;
                }

                // Builds a calculated path when no usable value came back or the package is an
                // independent product.
                if (string.IsNullOrEmpty(valueFromUser) || packageHasIndependentProduct)
                {
                    if (useOtherValuesInVariable)
                    {
                        // The first alternative that resolves without a "$" is used.
                        foreach (var optionalValue in variable)
                        {
                            var resultProperties = this.RuntimeVariablesManager.GetValue(optionalValue.Value, variablesToAnalyse);
                            if (resultProperties != null && !resultProperties.Contains("$"))
                            {
                                valueFromUser = resultProperties;
                                break;
                            }
                        }
                    }

                    // Falls back to the main installation path when the variable has no
                    // DefaultPath.
                    var defaultPath = variable.First().DefaultPath;
                    defaultPath = string.IsNullOrEmpty(defaultPath)
                        ? InstallationOptions.InstallationsPath.First(x => x.IsMainPath).Path
                        : defaultPath;


                    // A resolved alternative or an independent product's value overrides the
                    // default path.
                    if ((packageHasIndependentProduct || useOtherValuesInVariable) && !string.IsNullOrEmpty(valueFromUser))
                        defaultPath = valueFromUser;

                    this.InstallationOptions.InstallationsPath.Add(new InstallationPath
                    {
                        Path = defaultPath,
                        IsStatic = false,
                        DisplayName = displayName,
                        VariableName = variable.First().Name,
                        ProductName = package.Type
                    });
                }
                else
                {
                    // A fully resolved value is recorded as a static path.
                    this.InstallationOptions.InstallationsPath.Add(new InstallationPath
                    {
                        Path = valueFromUser,
                        IsStatic = true,
                        DisplayName = displayName,
                        VariableName = variable.First().Name,
                        ProductName = package.Type
                    });
                }
            }
        }
    }

    /// <inheritdoc />
    public IEnumerable<Variable> GetSetupVariables()
    {
        // One variable per Environment.SpecialFolder value, named "SpecialFolder.<Name>", e.g.
        // "SpecialFolder.ProgramFilesX86".
        var runtimeVariables = new List<Variable>();
        foreach (var id in Enum.GetValues(typeof(Environment.SpecialFolder)))
        {
            var folderPath =
                this.FileSystemManager.GetSpecialFolderPath((Environment.SpecialFolder)id);
            runtimeVariables.Add(new Variable
            {
                Name = "SpecialFolder." + Enum.GetName(typeof(Environment.SpecialFolder), id!),
                Value = folderPath?.NormalizedPath,
                Result = folderPath?.NormalizedPath,
                IsDirectory = true
            });
        }

        var installationInformation = this.GetInstallationInformation();
        // May build the options; that build calls back into this method, which then finds the
        // options already assigned and does not loop.
        var installationOptions = this.GetInstallationOptions();
        var setupConfig = this.GetSetupConfiguration();
        var startparameter = this.GetStartparameter();
        var variablesToAdd = new List<Variable>
        {
            new()
            {
                // First requires a main path entry; with none it throws before the
                // null-conditional is reached.
                Name = $"{RuntimeVariables.SetupStandardInstallationPath}",
                Value = installationOptions.InstallationsPath
                    .First(y => y.IsMainPath)?.Path,
                Result = installationOptions.InstallationsPath
                    .First(y => y.IsMainPath)?.Path,
                IsDirectory = true
            },
            new()
            {
                Name = $"{RuntimeVariables.SetupStandardInstallationVersion}",
                Value = installationInformation?.VersionString ?? string.Empty,
                Result = installationInformation?.VersionString ?? string.Empty
            }
        };

        // AppData path is derived from the main installation path.
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardAppDataPath}",
            Value = this.FileSystemManager.GetAppDataPath(new ComparablePath(installationOptions
                    .InstallationsPath.First(y => y.IsMainPath)?.Path))?.NormalizedPath,
            Result = this.FileSystemManager.GetAppDataPath(new ComparablePath(installationOptions
                    .InstallationsPath.First(y => y.IsMainPath)?.Path))?.NormalizedPath,
            IsDirectory = true
        });
        // Read from ProgramFilesX86 on every call; no cached value is used.
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardProgramFilesPath}",
            Value = this.FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.ProgramFilesX86)
                .NormalizedPath,
            Result = this.FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.ProgramFilesX86)
                .NormalizedPath,
            IsDirectory = true
        });
        // Flag values are written as lowercase "true"/"false" strings.
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardIs64Bit}",
            Value = Environment.Is64BitOperatingSystem ? "true" : "false",
            Result = Environment.Is64BitOperatingSystem ? "true" : "false",
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardIsServerInstallation}",
            Value = installationOptions.IsServerInstallation ? "true" : "false",
            Result = installationOptions.IsServerInstallation ? "true" : "false",
        });
        // "true" only when the nullable workplace flag is true; null and false both give "false".
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardIsWorkplaceInstallation}",

            Value = installationOptions.IsWorkplaceInstallation == true ? this.InstallationOptions.IsWorkplaceInstallation == true ? "true" : "false" : "false",
            Result = installationOptions.IsWorkplaceInstallation == true ? this.InstallationOptions.IsWorkplaceInstallation == true ? "true" : "false" : "false",
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardLanguage}",
            Value = this.RuntimeInformations.GetLocalizationName(),
            Result = this.RuntimeInformations.GetLocalizationName()
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardLanguageIdentifier}",
            Value = this.RuntimeInformations.GetLanguageIdentifier(),
            Result = this.RuntimeInformations.GetLanguageIdentifier()
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardIconDesktop}",
            Value = installationOptions.ShouldCreateDesktopIcons ? "true" : "false",
            Result = installationOptions.ShouldCreateDesktopIcons ? "true" : "false"
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardIconProgramm}",
            Value = installationOptions.ShouldCreateProgramIcons ? "true" : "false",
            Result = installationOptions.ShouldCreateProgramIcons ? "true" : "false"
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardDataPath}",
            Value = installationOptions.IniFileDirectory?.NormalizedPath,
            Result = installationOptions.IniFileDirectory?.NormalizedPath
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardMultiUser}",
            Value = installationOptions.SqlLogin,
            Result = installationOptions.SqlLogin
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardSingleUser}",
            Value = installationOptions.SqlSingleUserMode,
            Result = installationOptions.SqlSingleUserMode
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardSqlInstanceName}",
            Value = installationOptions.SqlInstanceName,
            Result = installationOptions.SqlInstanceName
        });
        // User name and password are exposed only in their encrypted form.
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardSqlUserName}",
            Value = installationOptions.SqlUserNameEncrypted,
            Result = installationOptions.SqlUserNameEncrypted
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardSqlPassword}",
            Value = installationOptions.SqlPasswordEncrypted,
            Result = installationOptions.SqlPasswordEncrypted
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardSilentInstallation}",
            Value = startparameter.Silent.ToString(),
            Result = startparameter.Silent.ToString(),
        });
        // Example: "D" or "d" gives "DE", "ch" gives "CH".
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardFunktionslandAbkuerzung}",
            Value = this.GetFunktionslandFromKuerzel(setupConfig.LanguageSettings.Kuerzel),
            Result = this.GetFunktionslandFromKuerzel(setupConfig.LanguageSettings.Kuerzel),
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardSetupPath}",
            Value = this.RuntimeInformations.GetSetupDirectory().NormalizedPath,
            Result = this.RuntimeInformations.GetSetupDirectory().NormalizedPath,
        });
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardFirstInstallation}",
            Value = installationOptions.IsFirstServerInstallation ? "true" : "false",
            Result = installationOptions.IsFirstServerInstallation ? "true" : "false",
        });
        // Exposes the installer's own process id.
        variablesToAdd.Add(new Variable
        {
            Name = $"{RuntimeVariables.SetupStandardProcessId}",
            Value = Process.GetCurrentProcess().Id.ToString(),
            Result = Process.GetCurrentProcess().Id.ToString(),
        });

        // Special folders come first, followed by the standard setup variables.
        return runtimeVariables.Concat(variablesToAdd).ToList();
    }

    private string GetFunktionslandFromKuerzel(string kuerzel)
    {
        // "D" is the only code mapped to another value; every other code is just upper-cased.
        if (string.Equals(kuerzel, "D", StringComparison.OrdinalIgnoreCase))
            return "DE";
        return kuerzel.ToUpper();
    }

    /// <inheritdoc />
    public IEnumerable<PackageInfo> GetSinglePackageInstallations()
    {
        // Filled only while LoadInstallations runs; empty before that.
        return this._singleInstancePackages;
    }


    /// <inheritdoc />
    public void SetInstallationWasCanceledByUser()
    {
        // Only sets the by-user flag; InstallationWasCanceled stays false unless
        // SetInstallationWasCanceled is called.
        InstallationWasCanceledByUserFlag = true;
    }

    /// <inheritdoc />
    public bool InstallationWasCanceledByUser()
    {
        return InstallationWasCanceledByUserFlag;
    }

    /// <inheritdoc />
    public void SetInstallationWasCanceled(bool byUser)
    {
        // The protocol text is passed as a lambda, so it is translated when the logger evaluates
        // it.
        if (byUser)
            this.UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Die Installation wurde vom Benutzer abgebrochen"));
        else
            this.UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Die Installation wurde automatisch wegen eines Fehlers abgebrochen"));

        // The by-user flag reflects the latest call, so a later automatic cancel clears an earlier
        // user cancel.
        this.InstallationWasCanceledByUserFlag = byUser;
        this.InstallationWasCanceledFlag = true;
    }

    /// <inheritdoc />
    public bool InstallationWasCanceled()
    {
        return InstallationWasCanceledFlag;
    }

    /// <inheritdoc />
    public bool ReadOptionsFromInifileData()
    {
        // "D" becomes "DE", other codes stay as they are, e.g. "CH" looks for
        // <CompanyName>_Setup_CH.ini in the setup directory.
        var lang = this.GetSetupConfiguration().LanguageSettings.Kuerzel == "D" ? "DE" : this.GetSetupConfiguration().LanguageSettings.Kuerzel;
        var ini = this.RuntimeInformations.GetSetupDirectory().Combine(Branding.CompanyName + "_Setup_" + lang + ".ini");

        this.Logger.LogDebug("Lade INI-Einstellungen aus: {inifilePath}", ini);
        // Without the file nothing is changed and false is returned.
        if (!this.FileSystemManager.FileExists(ini))
            return false;

        IniData iniData = this.IniFileManager.ReadSync(ini);

        // Default install path, replaced by Allgemein/Installationspfad when that key exists.
        var installationPath = new ComparablePath(GetStandardInstallationPath(this.GetSetupConfiguration()));
        if (iniData.Sections.ContainsSection("Allgemein") && iniData.Sections["Allgemein"].ContainsKey("Installationspfad"))
        {
            var section = iniData.Sections.FirstOrDefault(x => x.SectionName == "Allgemein");
            installationPath = new ComparablePath(this.GetKeyOrDefault(section, "Installationspfad", installationPath.NormalizedPath));
        }

        // Runs the async LoadInstallations on the thread pool and blocks until it completes.
        _ = Task.Run(() => LoadInstallations()).Result;

        // Only an installation at exactly the INI path is selected; with no match, any earlier
        // selection remains in place.
        var installation = this.GetInstallations()
            .FirstOrDefault(x => x.Installationspath.IsEqual(installationPath));
        if (installation != null)
        {
            this.SetUpdateInstallation(installation);
        }

        // Built from the selected installation, or from defaults, before INI values are applied on
        // top.
        var options = this.GetInstallationOptions();
        // Previous data directory, kept as the default for Datenverzeichnis.
        var iniDataDirectory = options.IniFileDirectory.ToString();
        var pathObject = options.InstallationsPath.FirstOrDefault(x => x.IsMainPath);
        var hasServerSection = false;

        // The main path takes the INI path even for a fresh install.
        if (pathObject != null)
        {
            pathObject.Path = installationPath.NormalizedPath;
        }

        // Sections are applied in file order; Server reads IniFileDirectory and Produkte reads the
        // options through GetSetupVariables, so they only see sections that appear earlier in the
        // file.
        foreach (var section in iniData.Sections)
        {
            if (section.SectionName == "Allgemein")
            {
                options.IniFileDirectory = new ComparablePath(
                    GetKeyOrDefault(section, "Datenverzeichnis", iniDataDirectory));
                options.ShouldRegisterAsProgramsComServer = GetKeyOrDefault(section, "ComServerRegistrierung",
                    options.ShouldRegisterAsProgramsComServer);
                options.ShouldCreateProgramIcons =
                    GetKeyOrDefault(section, "StartMenuIcons", options.ShouldCreateProgramIcons);
                options.ShouldCreateDesktopIcons =
                    GetKeyOrDefault(section, "DesktopIcons", options.ShouldCreateDesktopIcons);
                options.CreateSystemRestorePoint = GetKeyOrDefault(section, "Wiederherstellungspunkt",
                    options.CreateSystemRestorePoint);
                // Without the key the workplace flag keeps its current, possibly null, value.
                if (section.Keys.ContainsKey("ArbeitsplatzInstallation"))
                {
                    options.IsWorkplaceInstallation =
                        GetKeyOrDefault(section, "ArbeitsplatzInstallation", false);
                }

                options.IsServerInstallation = GetKeyOrDefault(section, "ServerInstallation", options.IsServerInstallation);
            }
            else if (section.SectionName == "SqlServer")
            {
                options.SqlInstanceName = GetKeyOrDefault(section, "SqlInstanzname", options.SqlInstanceName);
                options.SqlUserName = GetKeyOrDefault(section, "SqlBenutzerName", options.SqlUserName);
                options.SqlPassword = GetKeyOrDefault(section, "SqlPasswort", options.SqlPassword);
                options.SqlLogin = GetKeyOrDefault(section, "Login", options.SqlLogin);
                options.SqlSingleUserMode = GetKeyOrDefault(section, "Einbenutzermodus", options.SqlSingleUserMode);


                // Server SQL fields start from the same keys; a later Server section can override
                // them.
                options.Server.SqlServerAddress = GetKeyOrDefault(section, "SqlInstanzname", options.SqlInstanceName);
                options.Server.SqlServerUserName = GetKeyOrDefault(section, "SqlBenutzerName", options.SqlUserName);
                options.Server.SqlServerPassword = GetKeyOrDefault(section, "SqlPasswort", options.SqlPassword);
            }
            else if (section.SectionName == "Server")
            {
                hasServerSection = true;
                // The data path comes from the Allgemein section only if that section appeared
                // earlier in the file.
                if (!options.IniFileDirectory.IsEmptyOrWhitespace()) options.Server.DataPath = options.IniFileDirectory.NormalizedPath;
                options.Server.DisplayName = GetKeyOrDefault(section, "Name", string.Empty);
                // A missing, zero or unparsable port leaves the current port unchanged.
                if (GetKeyOrDefault<ushort>(section, "Port", 0) != 0)
                {
                    options.Server.Port = GetKeyOrDefault<ushort>(section, "Port", 0);
                }

                var username = GetKeyOrDefault(section, "DienstBenutzername", string.Empty)?.Trim();
                var password = GetKeyOrDefault(section, "DienstPasswort", string.Empty)?.Trim();

                // Service credentials are set only when both name and password are non-blank.
                if (!string.IsNullOrWhiteSpace(username) &&
                    !string.IsNullOrWhiteSpace(password))
                {
                    options.Server.ServiceUsername = username;
                    options.Server.ServicePassword = password;
                }

                // Certificate and backup fields are reset to empty strings when their keys are
                // missing.
                options.Server.CertificateName = GetKeyOrDefault(section, "Zertifikat", string.Empty);
                options.Server.CertificateThumbprint = GetKeyOrDefault(section, "Fingerabdruck", string.Empty);

                options.Server.SqlServerBackupPath =
                    GetKeyOrDefault(section, "SqlServerFreigabeVerzeichnis", string.Empty);
                options.Server.ServerBackupPath = GetKeyOrDefault(section, "BackupVerzeichnis", string.Empty);
                options.Server.SqlServerAddress = GetKeyOrDefault(section, "SqlServer", options.Server.SqlServerAddress);
                options.Server.SqlServerUserName = GetKeyOrDefault(section, "SqlBenutzerName",
                    options.Server.SqlServerUserName);
                options.Server.SqlServerPassword =
                    GetKeyOrDefault(section, "SqlPasswort", options.Server.SqlServerPassword);
                options.Server.Language = this.RuntimeInformations.GetLanguageIdentifier();
            }
            else if (section.SectionName == "Produkte")
            {
                var setupConfig = this.GetSetupConfiguration();
                var setupVariables = this.GetSetupVariables();
                var selectedProducts = new List<string>();

                // Only products whose visibility condition holds are considered.
                foreach (var product in setupConfig.Packages.Where(x =>
                             this.RuntimeVariablesManager.ConditionMet(x.GetVisibleInProductsList(),
                                 setupVariables.Concat(x.Variables ?? new List<Variable>()))).ToList())
                {
                    // A product whose key is missing is selected by default when this is a server
                    // or workplace installation.
                    if (GetKeyOrDefault(section, product.Art, options.IsServerInstallation || (options.IsWorkplaceInstallation ?? false)))
                    {
                        selectedProducts.Add(product.Type);
                    }

                    // A feature whose key is absent in both forms is always selected. Example: Art
                    // "Xmodul" checks the keys "Xmodul" and "X".
                    foreach (var featureName in product.Configuration.Features)
                    {
                        var feature = setupConfig.Packages.FirstOrDefault(x => x.Type == featureName);
                        if (feature != null)
                        {
                            var key1 = feature.Art;
                            var key2 = feature.Art.Replace("modul", string.Empty);
                            var containsKeys = section.Keys.ContainsKey(key1) || section.Keys.ContainsKey(key2);
                            if (!containsKeys)
                            {
                                selectedProducts.Add(feature.Type);
                            }
                            else
                            {
                                if (GetKeyOrDefault(section, key2, false) || GetKeyOrDefault(section, key1, false))
                                {
                                    selectedProducts.Add(feature.Type);
                                }
                            }
                        }
                    }
                }

                // Replaces the whole selection and recalculates the variable paths.
                this.SetSelectedProgramIds(selectedProducts);
            }
        }

        // Server settings are sent as indented JSON under a fixed name; CreateMemoryMappedFile
        // must be set before this point.
        if (hasServerSection)
        {
            string json = JsonSerializer.Serialize(options.Server, new JsonSerializerOptions { WriteIndented = true });
            this.CreateMemoryMappedFile("IxveNor.Setup.IPC.Server.MemoryMappedFile", json);
        }

        return true;
    }

    /// <summary>
    /// Quotes are trimmed, and a value in brackets such as "[Pfad]" counts as unset. Only ushort,
    /// string and bool are converted, and unparsable input returns the default, e.g. "1" for a bool
    /// key gives the default while "TRUE" gives true.
    /// </summary>
    private T? GetKeyOrDefault<T>(SectionData section, string key, T? defaultValue = default)
    {
        if (!section.Keys.ContainsKey(key)) return defaultValue;
        var value = section.Keys[key]?.Trim('"') ?? string.Empty;
        if (value.StartsWith("[") && value.EndsWith("]")) return defaultValue;

        if (typeof(T) == typeof(ushort) && ushort.TryParse(value, out var uInt16)) return ConvertToGeneric<T?>(uInt16);
        if (typeof(T) == typeof(string)) return ConvertToGeneric<T?>(value); //string
        if (typeof(T) == typeof(bool) && bool.TryParse(value.ToLower(), out bool boolValue)) return ConvertToGeneric<T?>(boolValue);

        return defaultValue;
    }
    /// <summary>
    /// Boxes the parsed value and converts it to T with Convert.ChangeType.
    /// </summary>
    private T ConvertToGeneric<T>(object? obj)
    {
        return (T)Convert.ChangeType(obj, typeof(T))!;
    }

    /// <summary>
    /// Supplies the callback that ReadOptionsFromInifileData uses to publish server settings.
    /// </summary>
    public void SetCreateMemoryMappedFileAction(Action<string, string> action)
    {
        this.CreateMemoryMappedFile = action;
    }
}
