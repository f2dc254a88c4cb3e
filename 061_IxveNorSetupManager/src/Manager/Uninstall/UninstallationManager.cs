/*
 * Removes installed packages and their traces. For each package that RuntimeConfiguration marks
 * for removal, it finds the matching recorded package and can back up that package's registry
 * entries and files. It then runs the package's uninstall functions and deletes its files, empty
 * folders, registry entries and shortcuts. At the end it either rewrites the installation record
 * or removes it. Every public method reads the package list and installation information from
 * RuntimeConfiguration, and ActualProgress is a shared running counter read through
 * GetActualProgress. FinishUninstallation deletes the backups, so the backup methods only serve
 * steps that run before it.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Translation.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IFunctionsManager = IxveNor.Setup.Manager.Interfaces.Manager.IFunctionsManager;
using IRegistryManager = IxveNor.Setup.Manager.Interfaces.Manager.IRegistryManager;
using IFileSystemManager = IxveNor.Setup.Manager.Interfaces.Manager.IFileSystemManager;
using IBackupManager = IxveNor.Setup.Manager.Interfaces.Manager.IBackupManager;
using IRuntimeVariablesManager = IxveNor.Setup.Manager.Interfaces.Manager.IRuntimeVariablesManager;
using IInstallationInformationManger = IxveNor.Setup.Manager.Interfaces.Manager.IInstallationInformationManger;
using IxveNor.Setup.Manager.Interfaces.Runtime;

namespace IxveNor.Setup.Manager.Manager.Uninstall
{
    public class UninstallationManager : IUninstallationManager
    {
        /// <summary>
        /// Set only by SetUninstallationDone and never reset, so one instance reports completion
        /// for the rest of its lifetime.
        /// </summary>
        private bool IsDone { get; set; } = false;

        /// <summary>
        /// Running progress counter that is never reset. It gains 10 per resolved package in
        /// BackupTargetDirectories and 1 per deleted file entry in the private UninstallProducts.
        /// </summary>
        private double ActualProgress { get; set; } = 0;

        private ILogger Logger { get; set; }

        private IBackupManager BackupManager { get; set; }

        private IRegistryManager RegistryManager { get; set; }

        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; set; }

        private IFunctionsManager FunctionsManager { get; set; }

        private IFileSystemManager FileSystemManager { get; set; }

        private IRuntimeVariablesManager RuntimeVariablesManager { get; set; }

        private IInstallationInformationManger InstallationInformationManger { get; set; }

        private IUninstallInformationsManager UninstallInformationsManager { get; set; }

        private IRuntimeInformations RuntimeInformations { get; set; }

        private IUserProtocollLogger UserProtocollLogger { get; set; }

        /// <summary>
        /// Only stores the dependencies and checks none of them for null, so a missing dependency
        /// fails at its first use.
        /// </summary>
        public UninstallationManager(
            ILogger logger,
            IUserProtocollLogger userProtocollLogger,
            IBackupManager backupManager,
            IUninstallRuntimeConfiguration uninstallRuntimeConfiguration,
            IFunctionsManager functionsManager,
            IRegistryManager registryManager,
            IFileSystemManager fileSystemManager,
            IRuntimeVariablesManager runtimeVariablesManager,
            IInstallationInformationManger installationInformationManger,
            IUninstallInformationsManager uninstallInformationsManager,
            IRuntimeInformations runtimeInformations
            )
        {
            Logger = logger;
            BackupManager = backupManager;
            RuntimeConfiguration = uninstallRuntimeConfiguration;
            FunctionsManager = functionsManager;
            RegistryManager = registryManager;
            FileSystemManager = fileSystemManager;
            RuntimeVariablesManager = runtimeVariablesManager;
            InstallationInformationManger = installationInformationManger;
            UninstallInformationsManager = uninstallInformationsManager;
            RuntimeInformations = runtimeInformations;
            UserProtocollLogger = userProtocollLogger;
        }

        /// <summary>
        /// Saves each resolved package's CreatedRegistryEntries under its Id. Unlike
        /// BackupTargetDirectories it catches nothing, so an exception from the backup manager ends
        /// the loop and reaches the caller. Otherwise it returns true.
        /// </summary>
        public async Task<bool> BackupRegistry()
        {
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Erstelle Sicherung der Registry"), false);
            var setupInfo = RuntimeConfiguration.GetInstallationInformation();

            var packagesToUninstall = RuntimeConfiguration.GetAllPackagesToUninstall();
            foreach (var packageToUninstall in packagesToUninstall)
            {
                // Resolution used by every per-package loop here: an exact Id match on Type comes
                // first. If there is none, it takes the first recorded package whose Id equals the
                // From of any TypeSwitch entry. Example: Type "B" with TypeSwitch From "A" finds
                // the record with Id "A". A package with no record is skipped.
                var package = setupInfo.Packages.FirstOrDefault(x => x.Id == packageToUninstall.Type) ??
                    setupInfo.Packages.FirstOrDefault(x => packageToUninstall.TypeSwitch?.Any(y => y.From == x.Id) ?? false);
                if (package == null) continue;
                await BackupManager.SaveRegistryEntries(package.Id, package.CreatedRegistryEntries);
            }
            return true;
        }

        /// <summary>
        /// Copies each resolved package's installed files through BackupManager. A failure is
        /// logged per package and swallowed, so the remaining packages are still backed up.
        /// </summary>
        public async Task<bool> BackupTargetDirectories()
        {
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Erstelle Sicherung des Zielverzeichnisses"), false);
            var setupInfo = RuntimeConfiguration.GetInstallationInformation();
            var packagesToUninstall = RuntimeConfiguration.GetAllPackagesToUninstall();

            // The bool argument is ignored; every call adds a fixed 10.
            Action<bool> addProgress = (r) =>
            {
                ActualProgress = ActualProgress + 10;
            };
            foreach (var packageToUninstall in packagesToUninstall)
            {
                var package = setupInfo.Packages.FirstOrDefault(x => x.Id == packageToUninstall.Type) ??
                    setupInfo.Packages.FirstOrDefault(x => packageToUninstall.TypeSwitch?.Any(y => y.From == x.Id) ?? false);
                if (package == null) continue;
                // The task is awaited at once, so packages are backed up one after another, not in
                // parallel.
                await Task.Run(async () =>
                {
                    try
                    {
                        await BackupManager.BackupFiles(package.Id, package.InstalledFilesFullPath);
                    }
                    catch (Exception ex)
                    {
                        UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Fehler beim Backup von Dateien"), ex);
                    }
                });
                // Progress advances even when the backup above failed and was only logged.
                addProgress(true);
            }

            return true;
        }

        /// <summary>
        /// Sums InstalledFiles counts over recorded packages whose Id exactly equals a Type being
        /// uninstalled; TypeSwitch is not consulted here. Example: records with 3 and 5 files give
        /// 8, and a null InstalledFiles counts as 0. Task.Yield only makes the method asynchronous.
        /// </summary>
        public async Task<double> CalculateMaxProgress()
        {
            var packagesToUninstall = RuntimeConfiguration.GetAllPackagesToUninstall();
            var setupInfo = RuntimeConfiguration.GetInstallationInformation();
            var maxProgress = setupInfo.Packages.Where(x => packagesToUninstall.Any(y => y.Type == x.Id)).Sum(x => x.InstalledFiles?.Count() ?? 0);
            await Task.Yield();
            return maxProgress;
        }

        /// <summary>
        /// Chooses between a partial path, which keeps the installation and drops only the removed
        /// packages, and a full path, which deletes the setup files, registry key and possibly the
        /// shared uninstaller. It returns true on both paths.
        /// </summary>
        public async Task<bool> FinishUninstallation()
        {
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Schließe Deinstallation ab"), false);
            var packagesToUninstall = RuntimeConfiguration.GetAllPackagesToUninstall();
            var setupInfo = RuntimeConfiguration.GetInstallationInformation();

            // Partial removal is detected by comparing counts. The left side counts recorded
            // packages that are installed and have files. The right side counts packages being
            // removed that have configured Files and an exact record. Example: 3 installed with
            // files but 2 being removed gives 3 != 2, so the partial path runs.
            if (setupInfo.Packages.Count(x => x.IsInstalled && x.InstalledFiles.Any()) != packagesToUninstall.Count(x => (x.Files?.Any() ?? false) && setupInfo.Packages.Find(package => package.Id == x.Type) != null))
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Update Setupinformationen wegen teilweiser Deinstallation"), false);
                // Drops the removed packages from the record, writes it back at the installation
                // path and unregisters them for this instance before leaving. Setup files stay in
                // place.
                setupInfo.Packages.RemoveAll(x => packagesToUninstall.Any(y => y.Type == x.Id));
                await InstallationInformationManger.Write(setupInfo.Installationspath, setupInfo);
                await UninstallInformationsManager.RemoveFromInstalledPackages(setupInfo.InstanceNumber, packagesToUninstall.Select(x => x.Type));
                await BackupManager.DeleteBackups();
                return true;
            }

            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Entferne Setupinformationen der Installation"), false);

            // Full removal: every .ini file anywhere below the installation path is deleted.
            foreach (var file in FileSystemManager.GetFilesInDirectory(setupInfo.Installationspath, "*.ini", System.IO.SearchOption.AllDirectories))
            {
                await FileSystemManager.DeleteFile(file, 1);
            }
            if (FileSystemManager.FileExists(setupInfo.Installationspath.Combine("installation.setup")))
                await FileSystemManager.DeleteFile(setupInfo.Installationspath.Combine("installation.setup"), 1);


            // Inside the Setup subfolder the info file and every .exe, searched recursively, are
            // removed.
            var setupInfoPath = setupInfo.Installationspath.Combine("Setup");
            if (FileSystemManager.FileExists(setupInfoPath.Combine("Setupinformationen.info")))
                await FileSystemManager.DeleteFile(setupInfoPath.Combine("Setupinformationen.info"), 1);

            foreach (var file in FileSystemManager.GetFilesInDirectory(setupInfoPath, "*.exe", System.IO.SearchOption.AllDirectories))
            {
                await FileSystemManager.DeleteFile(file, 1);
            }

            // The key name stored in the installation record wins; the setup configuration's name
            // is used only when it is null.
            await RegistryManager.RemoveInstallationRegistryKey(setupInfo.SetupRegistryKeyName ?? RuntimeConfiguration.GetSetupConfiguration().RegistryKeyName , setupInfo.InstanceNumber);
            await UninstallInformationsManager.RemoveInstallation(setupInfo.InstanceNumber);
            await BackupManager.DeleteBackups();

            // Other installations are still listed, so the shared uninstaller and its registry
            // information must stay.
            if ((await UninstallInformationsManager.LoadInstallations()).Any())
            {
                return true;
            }

            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Entferne IxveNor Uninstaller"), false);
            // Last installation gone: the uninstaller folder under local application data, named
            // from Branding.CompanyName plus "_Uninstaller", is deleted, together with the
            // uninstaller registry information.
            var uninstallerPath = FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.LocalApplicationData).Combine(Branding.CompanyName + "_Uninstaller");
            if (FileSystemManager.DirectoryExists(uninstallerPath))
                await FileSystemManager.DeleteDirectory(uninstallerPath, true);

            await RegistryManager.DeleteUninstallerInformations();

            return true;
        }

        /// <summary>
        /// Returns the shared counter; Task.Yield only makes the call asynchronous.
        /// </summary>
        public async Task<double> GetActualProgress()
        {
            await Task.Yield();
            return ActualProgress;
        }

        public bool IsUninstallationDone() => IsDone;

        public void SetUninstallationDone()
        {
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Die Deinstallation wurde abgeschlossen."), false);
            IsDone = true;
        }

        /// <summary>
        /// Uninstalls each resolved package on a background task and awaits it before the next
        /// package. The private overload's false result is not checked, and exceptions are logged
        /// per package so later packages still run. success is never changed, so the method returns
        /// true.
        /// </summary>
        public async Task<bool> UninstallProducts(Func<IComparablePath, string, Task<FileIsBlockedResult>> getFileIsBlockedAction)
        {
            var packagesToUninstall = RuntimeConfiguration.GetAllPackagesToUninstall();
            var setupInfo = RuntimeConfiguration.GetInstallationInformation();
            var success = true;

            var setupVariables = RuntimeConfiguration.GetSetupVariables();
            // Picks the display name whose Key equals the current localization name. It yields
            // null when the list is null or has no such entry.
            Func<List<KeyValuePair>, string>? getTranslatedDisplayName = (list) => list?.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value;

            foreach (var packageToUninstall in packagesToUninstall)
            {
                var package = setupInfo.Packages.FirstOrDefault(x => x.Id == packageToUninstall.Type) ??
                    setupInfo.Packages.FirstOrDefault(x => packageToUninstall.TypeSwitch?.Any(y => y.From == x.Id) ?? false);

                if (package == null) continue;
                await Task.Run(async () =>
                {
                    try
                    {
                        // The start message is logged only for a package whose visibility
                        // condition holds with setup plus package variables, or one that another
                        // package lists among its Features. Removal itself runs either way.
                        if (RuntimeVariablesManager.ConditionMet(packageToUninstall.GetVisibleInProductsList(), setupVariables.Concat(packageToUninstall.Variables ?? new List<Variable>()), false)
                            || packagesToUninstall.Any(x => x.Configuration?.Features?.Contains(packageToUninstall.Type) ?? false))
                        {
                            UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Deinstallation von '{0}' begonnen", getTranslatedDisplayName(packageToUninstall.Configuration?.DisplayNames)), false);
                        }
                        await UninstallProducts(setupInfo, package, packageToUninstall, setupVariables);
                    }
                    catch (Exception ex)
                    {
                        UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Fehler beim Entfernen des Programms '{0}'", getTranslatedDisplayName(packageToUninstall.Configuration?.DisplayNames)), ex);
                    }
                });
            }
            return success;
        }

        /// <summary>
        /// Runs the functions selected by filter for each package to uninstall, using only
        /// package.Variables and not the setup variables. A failed run is logged, and the method
        /// still returns true.
        /// </summary>
        public async Task<bool> ExecuteFunctions(Func<SetupFunction, bool> filter)
        {
            var packagesToUninstall = RuntimeConfiguration.GetAllPackagesToUninstall();
            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            foreach (var package in packagesToUninstall)
            {
                if (package != null)
                {
                    // If Functions is null the whole chain is null and an empty list is used, so
                    // the other configured lists are then ignored too.
                    var functions = package.Configuration.Functions?.Concat(
                        package.Configuration.ExecuteFile).Concat(
                        package.Configuration.RegisterAssembly).Concat(
                        package.Configuration.WindowsServiceFunction).Concat(
                        package.Configuration.RegisterDll).Concat(
                        package.Configuration.UnregisterDll).Concat(
                        package.Configuration.TestXmlVersion).Concat(
                        package.Configuration.DeleteDirectory).Concat(
                        package.Configuration.DeleteFile).Concat(
                        package.Configuration.MoveFile).Where(x => filter(x)).ToList() ?? new List<SetupFunction>();
                    // Adds functions from every file information that has a product setting for
                    // this Type. SelectMany reads all of that file's product settings, not only
                    // the matching one.
                    foreach (var fileInfo in setupConfig.FileInformations.Where(x => x.ProductSettings.Any(y => y.Product == package.Type)).ToList())
                    {
                        // Each pass appends to the list built so far and applies filter again.
                        functions = (functions ?? new List<SetupFunction>()).Concat(
                            fileInfo.ProductSettings.SelectMany(x => x.ExecuteFile)).Concat(
                            fileInfo.ProductSettings.SelectMany(x => x.RegisterAssembly)).Concat(
                            fileInfo.ProductSettings.SelectMany(x => x.WindowsServiceFunction)).Concat(
                            fileInfo.ProductSettings.SelectMany(x => x.RegisterDll)).Concat(
                            fileInfo.ProductSettings.SelectMany(x => x.UnregisterDll)).Concat(
                            fileInfo.ProductSettings.SelectMany(x => x.TestXmlVersion)).Concat(
                            fileInfo.ProductSettings.SelectMany(x => x.DeleteDirectory)).Concat(
                            fileInfo.ProductSettings.SelectMany(x => x.DeleteFile)).Concat(
                            fileInfo.ProductSettings.SelectMany(x => x.MoveFile)).Where(x => filter(x)).ToList();
                    }
                    await Task.Run(async () =>
                    {
                        if (!await FunctionsManager.ExecuteFunctions(functions, package.Variables))
                        {
                            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Beim Ausführen einer Funktion trat ein Fehler auf"), false);
                        }
                    });
                }
            }
            return true;
        }

        /// <summary>
        /// Fixed order: package-level Before functions, registry entries, per-file functions and
        /// deletion, empty folders, shortcuts, package-level After functions. A failed Before step
        /// returns false before anything is deleted. A failed After step returns false after all
        /// deletions are done.
        /// </summary>
        private async Task<bool> UninstallProducts(InstallationInformation installationsInformation, PackageInfo installedPackageInformations, PackageSettings packageConfiguration, IEnumerable<Variable> setupVariables)
        {
            Action addProgress = () =>
            {
                ActualProgress = ActualProgress + 1;
            };
            // Only functions flagged neither AtStart nor AtEnd are used here; a null Functions
            // list yields an empty list.
            var functions = packageConfiguration.Configuration.Functions?.Concat(
                packageConfiguration.Configuration.ExecuteFile).Concat(
                packageConfiguration.Configuration.RegisterAssembly).Concat(
                packageConfiguration.Configuration.WindowsServiceFunction).Concat(
                packageConfiguration.Configuration.RegisterDll).Concat(
                packageConfiguration.Configuration.UnregisterDll).Concat(
                packageConfiguration.Configuration.TestXmlVersion).Concat(
                packageConfiguration.Configuration.DeleteDirectory).Concat(
                packageConfiguration.Configuration.DeleteFile).Concat(
                packageConfiguration.Configuration.MoveFile).Where(x => !x.AtStart && !x.AtEnd).ToList() ?? new List<SetupFunction>();
            var allVariables = setupVariables.Concat(packageConfiguration.Variables ?? new List<Variable>()).ToList();
            if (!await FunctionsManager.ExecuteFunctions(functions.Where(x => x.ExecuteAtUninstallation && x.Before), allVariables))
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Fehler beim ausführen einer Funktion"), false);
                return false;
            }
            // Registry failures are only logged and do not stop file removal.
            if (!await DeleteRegistryEntries(installedPackageInformations.CreatedRegistryEntries))
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Fehler beim entfernen von Registryschlüsseln"), false);
            }
            if (packageConfiguration.Files != null)
                foreach (var product in packageConfiguration.Files)
                {
                    // Rewrites each TargetPath in place with its variables resolved, so it can be
                    // compared with the recorded full paths below. This changes the shared
                    // configuration object.
                    product.TargetPath = new ComparablePath(RuntimeVariablesManager.GetValue(product.TargetPath.NormalizedPath, allVariables));
                }
            if (installedPackageInformations.InstalledFilesFullPath != null)
            {
                foreach (var file in installedPackageInformations.InstalledFilesFullPath)
                {
                    // A recorded file with no matching TargetPath gets no per-file functions but
                    // is still deleted.
                    var product = packageConfiguration.Files?.FirstOrDefault(x => x.TargetPath.Equals(file));
                    var fileFunctions = new List<SetupFunction>();
                    if (product != null)
                    {
                        fileFunctions = product.Functions?.Concat(product.ExecuteFile).Concat(
                            product.RegisterAssembly).Concat(
                            product.WindowsServiceFunction).Concat(
                            product.RegisterDll).Concat(
                            product.UnregisterDll).Concat(
                            product.TestXmlVersion).Concat(
                            product.DeleteDirectory).Concat(
                            product.DeleteFile).Concat(
                            product.MoveFile).ToList() ?? new List<SetupFunction>();
                    }

                    if (!await FunctionsManager.ExecuteFunctionsWithPath(fileFunctions.Where(x => x.ExecuteAtUninstallation && x.Before), file, allVariables))
                    {
                        UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Fehler beim ausführen einer Funktion"), false);
                    }
                    if (FileSystemManager.FileExists(file))
                    {
                        var fileInfo = FileSystemManager.GetFileInfo(file);
                        // Read-only is cleared first so the delete below is not refused for that
                        // attribute.
                        if (fileInfo != null) fileInfo.IsReadOnly = false;
                    }
                    // A file that cannot be deleted now, for example because it is locked, is
                    // handed to BackupManager to be removed at installation end.
                    if (!await FileSystemManager.DeleteFile(file, 1))
                    {
                        BackupManager.AddFileToDeleteAtInstallationEnd(file);
                    }
                    if (!await FunctionsManager.ExecuteFunctionsWithPath(fileFunctions.Where(x => x.ExecuteAtUninstallation && x.After), file, allVariables))
                    {
                        UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Fehler beim ausführen einer Funktion"), false);
                    }
                    // Counts each recorded file, whether or not it existed or was deleted.
                    addProgress();
                }
                // Only direct parent folders of recorded files are checked. A folder is removed
                // only if it exists and no file remains anywhere beneath it; the recursive delete
                // also clears empty subfolders.
                var installFolders = installedPackageInformations.InstalledFilesFullPath.Select(x => x.GetDirectoryName()).Distinct().ToList();
                foreach (var installFolder in installFolders)
                {
                    if (FileSystemManager.DirectoryExists(installFolder) && !FileSystemManager.GetFilesInDirectory(installFolder, "*.*", System.IO.SearchOption.AllDirectories).Any())
                    {
                        await FileSystemManager.DeleteDirectory(installFolder, true);
                    }
                }
            }
            // Shortcuts are looked for only if the recorded installation created desktop or start
            // menu icons.
            if (installationsInformation.ShouldCreateDesktopIcons || installationsInformation.ShouldCreateStartMenuIcons)
            {
                await DeleteShortCuts(packageConfiguration.ShortCuts, allVariables);
            }
            if (!await FunctionsManager.ExecuteFunctions(functions.Where(x => x.ExecuteAtUninstallation && x.After), allVariables))
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Fehler beim ausführen von Funktionen nach der Deinstallation"), false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes desktop and start menu links for shortcuts whose working directory resolves to a
        /// non-blank path. Each link path is backed up before deletion. Returns true, including for
        /// a null list.
        /// </summary>
        private async Task<bool> DeleteShortCuts(List<ShortCut>? shortCuts, IEnumerable<Variable> variables)
        {
            if (shortCuts == null) return true;
            // The current installation options, not the recorded flags, decide which of the two
            // locations are checked.
            var options = RuntimeConfiguration.GetInstallationOptions();
            // Start menu links live in a folder under Programs named Branding.CompanyName plus "
            // Software"; desktop links go to the common desktop.
            IComparablePath programsPath = FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.Programs).Combine(Branding.CompanyName + " Software");
            var commonDesktopPath = FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);

            foreach (var shortCut in shortCuts)
            {
                if (!new ComparablePath(RuntimeVariablesManager.GetValue(shortCut.WorkingDirectory, variables)).IsEmptyOrWhitespace())
                {
                    // Example: a shortcut named "App" yields "App.lnk" in each selected location.
                    var name = shortCut.Name + ".lnk";
                    var shortCutPaths = new List<IComparablePath>();
                    if (shortCut.AtDesktop && options.ShouldCreateDesktopIcons)
                    {
                        shortCutPaths.Add(commonDesktopPath.Combine(name));
                    }

                    if (shortCut.AtStartmenu && options.ShouldCreateProgramIcons)
                    {
                        shortCutPaths.Add(programsPath.Combine(name));
                    }
                    foreach (var shortCutPath in shortCutPaths)
                    {
                        await BackupManager.BackupFile(shortCutPath);
                        await FileSystemManager.DeleteFile(shortCutPath);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Tries every entry even after a failure and returns false if any DeleteKey call returns
        /// Failed; every other result counts as success. A null or empty list returns true.
        /// </summary>
        private async Task<bool> DeleteRegistryEntries(List<RegistryValue>? registryKeys)
        {
            if (registryKeys == null || !registryKeys.Any()) return true;
            var deleteResult = true;
            foreach (var registryKey in registryKeys)
            {
                var deletionResult = await RegistryManager.DeleteKey(registryKey.Root, registryKey.Key, registryKey.Name);
                if (deletionResult == RegistryKeyResult.Failed)
                {
                    deleteResult = false;
                }
            }
            return deleteResult;
        }
    }
}
