/*
 * Finds running processes that belong to the packages being installed or uninstalled and turns
 * them into entries to show the user. The public GetOpenProcesses builds the folders to search and
 * picks the package list from whichever runtime configuration kind is present, then calls the
 * private overload. That overload matches processes running from those folders against the
 * executable target paths of each package that has process checks enabled, and may reassign a
 * process to a package that requires or features it. The public method then merges the matches
 * into one entry per localized display name and parent-process state.
 */
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Translation.Text;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Manager;

public class OpenProcessesManager : IOpenProcessesManager
{
    private IRuntimeConfiguration RuntimeConfiguration { get; }

    private IFileSystemManager FileSystemManager { get; }

    private IExternProgramsManager ExternProgramsManager { get; }

    private IRuntimeInformations RuntimeInformations { get; }

    private IRuntimeVariablesManager RuntimeVariablesManager { get; }

    private ISystemManager SystemManager { get; }

    public OpenProcessesManager(IRuntimeConfiguration configuration,
                                IFileSystemManager fileSystemManager,
                                IExternProgramsManager externProgramManager,
                                IRuntimeInformations runtimeInformations,
                                IRuntimeVariablesManager runtimeVariablesManager,
                                ISystemManager systemManager)
    {
        RuntimeInformations = runtimeInformations;
        RuntimeConfiguration = configuration;
        this.RuntimeVariablesManager = runtimeVariablesManager;
        this.SystemManager = systemManager;
        this.FileSystemManager = fileSystemManager;
        ExternProgramsManager = externProgramManager;
    }

    /// <summary>
    /// Returns an empty list when the setup configuration turns process checks off.
    /// </summary>
    public async Task<List<OpenProcess>> GetOpenProcesses()
    {
        InstallerSetup config = RuntimeConfiguration.GetSetupConfiguration();
        if (!config.CheckOpenProcesses) return new();

        // First throws when no installation path is marked as the main path.
        List<IComparablePath> searchPaths = new()
        {
            new ComparablePath(RuntimeConfiguration.GetInstallationOptions().InstallationsPath.First(x => x.IsMainPath).Path).NormalizePath()
        };

        IComparablePath appData = FileSystemManager.GetAppDataPath(searchPaths[0]).NormalizePath();
        // The app-data folder is searched only when it differs from the normalized main path, so
        // the same folder is not searched twice.
        if (!appData.Equals(searchPaths[0]))
        {
            searchPaths.Add(appData);
        }

        // A setup configuration supplies the packages to install; otherwise the packages to
        // uninstall are tried.
        IEnumerable<PackageSettings>? packages = (RuntimeConfiguration as ISetupRuntimeConfiguration)?.GetAllPackagesToInstall();
        packages ??= (RuntimeConfiguration as IUninstallRuntimeConfiguration)?.GetAllPackagesToUninstall();

        if (RuntimeConfiguration is IUninstallRuntimeConfiguration)
        {
            // For uninstalling, FileInformations on the object returned by GetSetupConfiguration
            // is replaced with one collected file per package, built from that package's Files.
            // The overload then finds executables through FileInformations, just as it does for
            // setup.
            config.FileInformations = packages.Select(x => x.Files).Select(x => new CollectedFile() { ProductSettings = x }).ToList();
        }

        List<WindowsProcess> openProcesses = await GetOpenProcesses(config, packages, searchPaths);
        List<OpenProcess> result = new();

        if (openProcesses.Any())
        {
            foreach (WindowsProcess executable in openProcesses)
            {
                // AssociatedPackage was set from a package Type in the overload, so this lookup is
                // expected to find a package.
                PackageSettings associatedPackage = packages.FirstOrDefault(x => x.Type == executable.AssociatedPackage)!;
                string? displayName = associatedPackage.Configuration.DisplayNames?.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value;

                displayName ??= string.Empty;

                // A process whose package has no display name in the current localization is
                // dropped. Matches are merged by name plus parent flag, so one package can appear
                // at most twice: once with a parent process and once without. Only the entry with
                // a parent process gets the translated hint text.
                if (!string.IsNullOrEmpty(displayName) && !result.Any(x => x.Name == displayName && x.HasParentProcess == executable.HasParentProcess))
                {
                    result.Add(new OpenProcess
                    {
                        Name = displayName,
                        IconName = displayName,
                        IconPath = associatedPackage.Configuration.Icon,
                        HasParentProcess = executable.HasParentProcess,
                        Description = executable.HasParentProcess ? Uebersetzung.TT("Bitte überprüfen Sie, ob externe Anwendungen oder Zugriffe, z.B. über Outlook oder eine COM-Schnittstelle, geöffnet sind.") : null
                    });
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns matching processes in order of package, then target path, then process, with each
    /// process id listed once.
    /// </summary>
    private async Task<List<WindowsProcess>> GetOpenProcesses(InstallerSetup config, IEnumerable<PackageSettings> packages, List<IComparablePath> searchPaths)
    {
        List<WindowsProcess> openSLWindowsProcesses = new();

        // Every process running from any search folder is fetched once here and then filtered for
        // each package.
        List<WindowsProcess> processes = await ExternProgramsManager.GetOpenProcessesInFolder(searchPaths.ToArray());

        // Only executable files count. When FileInformations is null, the list stays empty, so no
        // package passes the filter below.
        IEnumerable<ProductSettings>? packageWithExecutableFiles = config.FileInformations?.SelectMany(x => x.ProductSettings).Where(x => x.IsExecutable);
        packageWithExecutableFiles ??= new List<ProductSettings>();

        IEnumerable<Variable> setupVariables = RuntimeConfiguration.GetSetupVariables();

        foreach (PackageSettings package in packages.Where(x => x.Configuration.CheckOpenProcesses && packageWithExecutableFiles.Any(y => y.Product == x.Type)))
        {
            // Package variables come after the setup variables. RuntimeVariablesManager decides
            // which value is used when a name appears in both lists.
            List<Variable> overallVariables = setupVariables.Concat(package.Variables ?? new List<Variable>()).ToList();

            foreach (ComparablePath runningProcessPath in packageWithExecutableFiles.Where(x => x.Product == package.Type).Select(x => x.TargetPath))
            {
                // The target path is expanded with these variables, and only its file name is
                // compared with ProcessName, using exact string equality.
                ComparablePath expandedPath = new(RuntimeVariablesManager.GetValue(runningProcessPath.NormalizedPath, overallVariables, false));
                IComparablePath executableFileName = expandedPath.GetFileName();

                IEnumerable<WindowsProcess> openProcessesFromPackage = processes.Where(o => o.ProcessName == executableFileName.NormalizedPath);

                if (openProcessesFromPackage.Any())
                {
                    try
                    {
                        foreach (WindowsProcess openProcess in openProcessesFromPackage)
                        {
                            string associatedPackageType = package.Type;
                            // When the package has no icon and is not visible in the products
                            // list, the process is attributed to the first package that lists this
                            // one under Requires or Features. If no package does, the process
                            // keeps its own package type.
                            if (package.Configuration.Icon.IsEmptyOrWhitespace() &&
                                !RuntimeVariablesManager.ConditionMet(package.GetVisibleInProductsList(), overallVariables, ignoreIfNotFound: true))
                            {
                                PackageSettings? associatedProduct = packages.FirstOrDefault(x =>
                                    (x.Configuration.Requires?.Contains(associatedPackageType) ?? false) ||
                                    (x.Configuration.Features?.Contains(associatedPackageType) ?? false));
                                if (associatedProduct != null)
                                {
                                    associatedPackageType = associatedProduct.Type;
                                }
                            }

                            openProcess.AssociatedPackage = associatedPackageType;

                            // Deduplication by ProcessId covers all packages and paths, because
                            // two packages can point to the same executable name.
                            if (!openSLWindowsProcesses.Any(p => p.ProcessId == openProcess.ProcessId))
                            {
                                openSLWindowsProcesses.Add(openProcess);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        return openSLWindowsProcesses;
    }
}
