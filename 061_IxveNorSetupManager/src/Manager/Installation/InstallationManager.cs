/*
 * Carries out an installation as a chain of public steps, each reporting success, all working on
 * the shared runtime configuration: options, selected packages and setup variables. File,
 * registry, ini, function and backup work is handed to injected managers. InstallProducts extracts
 * the packages' files from a temporary file database and records, per package type in the backup
 * manager, which files and registry keys it created. RemoveObsoleteOldFiles and FinishInstallation
 * read those records, so they must run after it. FinishInstallation keeps the information it
 * writes, and CreateUninstall uses it, falling back to reading it from the installation path.
 */
using Microsoft.Extensions.Logging;
using IniParser.Model;
using IxveNor.Cryptography;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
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
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Manager.Installation
{
    /// <summary>
    /// Die Installation selbst, Schritt für Schritt, über die Manager der Installation.
    /// </summary>
    public class InstallationManager : IInstallationManager
    {
        /// <summary>
        /// Format of the installation date written to the registry: day, month and four-digit year
        /// with 24-hour time and seconds, formatted with the invariant culture.
        /// </summary>
        private const string DateFormat = "dd.MM.yyyy HH:mm:ss";

        /// <summary>
        /// Only SetInstallationDone sets this, and nothing resets it.
        /// </summary>
        private bool IsDone { get; set; }

        /// <summary>
        /// InstallProducts raises this by one for each product setting of each package, even when
        /// the setting's condition skips the file. With distinct package types it therefore climbs
        /// towards CalculateMaxProgress's count. It stops short when the run is cancelled or a file
        /// fails.
        /// </summary>
        private double ActualProgress { get; set; }

        /// <summary>
        /// Die Installationsinformationen, die FinishInstallation geschrieben hat.
        /// </summary>
        private InstallationInformation Installation { get; set; }

        private ILogger Logger { get; }
        private IUserProtocollLogger UserProtocollLogger { get; }
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IInstallationLiteDbManager InstallationLiteDbManager { get; }
        private IBackupManager BackupManager { get; }
        private IRegistryManager RegistryManager { get; }
        private IFunctionsManager FunctionsManager { get; }
        private IExternProgramsManager ExternProgramsManager { get; }
        private IIniFileManager IniFileManager { get; }
        private IFileSystemManager FileSystemManager { get; }
        private IRuntimeVariablesManager RuntimeVariablesManager { get; }
        private IInstallationInformationManger InstallationInformationManger { get; }
        private IUninstallInformationsManager UninstallInformationsManager { get; }

        /// <summary>
        /// Only stores the collaborators; no work starts until one of the steps is called.
        /// </summary>
        public InstallationManager(
            ILogger logger,
            IUserProtocollLogger userProtocollLogger,
            ISetupRuntimeConfiguration setupRuntimeConfiguration,
            IRuntimeInformations runtimeInformations,
            IInstallationLiteDbManager installationLiteDbManager,
            IBackupManager backupManager,
            IRegistryManager registryManager,
            IFunctionsManager functionsManager,
            IExternProgramsManager externProgramsManager,
            IIniFileManager iniFileManager,
            IFileSystemManager fileSystemManager,
            IRuntimeVariablesManager runtimeVariablesManager,
            IInstallationInformationManger installationInformationManger,
            IUninstallInformationsManager uninstallInformationsManager)
        {
            Logger = logger;
            UserProtocollLogger = userProtocollLogger;
            RuntimeConfiguration = setupRuntimeConfiguration;
            RuntimeInformations = runtimeInformations;
            InstallationLiteDbManager = installationLiteDbManager;
            BackupManager = backupManager;
            RegistryManager = registryManager;
            FunctionsManager = functionsManager;
            ExternProgramsManager = externProgramsManager;
            IniFileManager = iniFileManager;
            FileSystemManager = fileSystemManager;
            RuntimeVariablesManager = runtimeVariablesManager;
            InstallationInformationManger = installationInformationManger;
            UninstallInformationsManager = uninstallInformationsManager;
        }

        public async Task<bool> EncryptDatabaseSettings()
        {
            // Returns control to the caller before the encryption runs.
            await Task.Yield();
            var options = RuntimeConfiguration.GetInstallationOptions();
            // Both encrypted values are cleared first, so an exception leaves them empty rather
            // than holding values from an earlier call.
            options.SqlUserNameEncrypted = string.Empty;
            options.SqlPasswordEncrypted = string.Empty;
            try
            {
                var crypt = new TripleDES();
                // A null user name or password is encrypted as an empty string.
                options.SqlUserNameEncrypted = crypt.EncryptText(options.SqlUserName ?? string.Empty);
                options.SqlPasswordEncrypted = crypt.EncryptText(options.SqlPassword ?? string.Empty);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Verschlüsseln der Zugangsdaten des SQL Servers");
                // Only an exception yields false; the error goes to the technical log, not the
                // user protocol.
                return false;
            }

            return true;
        }

        public async Task<bool> SelectInstallationViaStartparameter()
        {
            var startParameter = RuntimeConfiguration.GetStartparameter();
            // Ini-file mode wins: the options come from the ini data, and the install path
            // parameter is ignored.
            if (startParameter.AutomaticInstallWithIniFile)
            {
                return RuntimeConfiguration.ReadOptionsFromInifileData();
            }

            // With neither ini mode nor a path there is nothing to select, and the caller receives
            // false.
            if (string.IsNullOrEmpty(startParameter.AutomaticInstallationInstallPath))
            {
                return false;
            }

            var installPath = new ComparablePath(startParameter.AutomaticInstallationInstallPath);
            // The installations are loaded so the given path can be matched against an existing
            // one.
            await RuntimeConfiguration.LoadInstallations();
            var installation = RuntimeConfiguration.GetInstallations()
                .FirstOrDefault(x => !ComparablePath.IsNullOrEmpty(x.Installationspath) && x.Installationspath.IsEqual(installPath));
            // A match turns the run into an update of that installation. Without a match the run
            // continues as a new installation into the given path and still returns true.
            if (installation != null)
            {
                Logger.LogInformation("Aktualisiere die Installation in '{installPath}'", installPath);
                RuntimeConfiguration.SetUpdateInstallation(installation);
            }

            // Ein Update installiert die installierten Pakete erneut, eine neue Installation die Pakete der Produktauswahl.
            RuntimeConfiguration.GetInstallationOptions().InstallationsPath.First(x => x.IsMainPath).Path = installPath.NormalizedPath;
            var setupVariables = RuntimeConfiguration.GetSetupVariables();
            // Example: an update whose installation has A installed and B not selects only A, and
            // a null package list selects nothing. A new installation selects every package whose
            // visible-in-product-list condition holds for the setup variables plus the package's
            // own variables.
            var programIds = installation != null
                ? installation.Packages?.Where(x => x.IsInstalled).Select(x => x.Id).ToList() ?? new List<string>()
                : RuntimeConfiguration.GetSetupConfiguration().Packages
                    .Where(x => RuntimeVariablesManager.ConditionMet(x.GetVisibleInProductsList(), setupVariables.Concat(x.Variables ?? new List<Variable>())))
                    .Select(x => x.Type).ToList();
            RuntimeConfiguration.SetSelectedProgramIds(programIds);
            return true;
        }

        public async Task<bool> WriteSetupLand()
        {
            var options = RuntimeConfiguration.GetInstallationOptions();
            // The main installation path; GetInstallationPath throws when no entry is marked as
            // main.
            var installPath = GetInstallationPath();
            var appDataPath = FileSystemManager.GetAppDataPath(installPath);
            var kuerzel = RuntimeConfiguration.GetSetupConfiguration().LanguageSettings.Kuerzel;
            // The language code "d" in any case becomes "de", and any other code is lower-cased,
            // so "EN" becomes "en".
            var installationSetup = new InstallationSetupFile
            {
                SetupLand = string.Equals(kuerzel, "d", StringComparison.OrdinalIgnoreCase) ? "de" : kuerzel.ToLower(),
                IsServerInstallation = options.IsServerInstallation,
                IsClientInstallation = options.IsWorkplaceInstallation == true,
            };
            // The data directory is written only when an app data path exists and differs from the
            // installation path.
            if (!ComparablePath.IsNullOrEmpty(appDataPath) && !appDataPath.IsEqual(installPath))
            {
                installationSetup.InstallationDataDirectory = appDataPath.NormalizedPath;
            }

            // WhenWritingNull leaves out null properties, so without a separate data directory the
            // JSON has no InstallationDataDirectory entry.
            var content = JsonSerializer.Serialize(installationSetup, new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull });
            FileSystemManager.EnsurePathExists(installPath);
            // The file is named installation.setup and placed in the installation path;
            // FileMode.Create replaces an existing one.
            return await FileSystemManager.WriteFile(installPath.Combine("installation.setup"), content, FileMode.Create);
        }

        public async Task<bool> BackupRegistry()
        {
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Erstelle Sicherung der Registry"), false);
            // Saves the registry keys of every package about to be installed under its package
            // type, before InstallProducts writes new ones.
            foreach (var package in RuntimeConfiguration.GetAllPackagesToInstall())
            {
                // A package without registry keys is saved with an empty list. The result of the
                // save is not checked, so the step always returns true.
                await BackupManager.SaveRegistryEntries(package.Type, package.RegistryKeys ?? new List<RegistryValue>());
            }

            return true;
        }

        public async Task<bool> InstallExternPrograms()
        {
            var success = true;
            var setupVariables = RuntimeConfiguration.GetSetupVariables();
            foreach (var product in RuntimeConfiguration.GetSelectedExternProducts())
            {
                // The product's own variables are appended to the setup variables for its
                // condition check.
                var variables = setupVariables.Concat(product.Variables ?? new List<Variable>()).ToList();
                // A product with no condition is always installed; one whose condition fails is
                // skipped and does not count as a failure.
                if (!string.IsNullOrEmpty(product.Condition) && !RuntimeVariablesManager.ConditionMet(product.Condition, variables))
                {
                    continue;
                }

                UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Installation von '{0}' begonnen", product.DisplayName ?? product.Name), false);
                bool installed;
                // Without a download URL the program is installed from what the setup carries.
                if (string.IsNullOrEmpty(product.DownloadUrl))
                {
                    installed = await ExternProgramsManager.InstallExternProgram(product);
                }
                else
                {
                    var path = await ExternProgramsManager.DownloadFile(product.DownloadUrl, product.Name);
                    // If the download yields no path, the install call is skipped and the product
                    // counts as failed.
                    installed = !ComparablePath.IsNullOrEmpty(path) && await ExternProgramsManager.InstallDownloadedFile(path, product);
                }

                // A failure is logged to the user protocol, and the loop goes on with the next
                // product.
                if (!installed)
                {
                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Fehler bei der Installation von '{0}'", product.DisplayName ?? product.Name), false);
                    success = false;
                }
            }

            // False if at least one attempted product failed.
            return success;
        }

        public async Task<bool> ExecuteFunctions(Func<SetupFunction, bool> filter)
        {
            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            foreach (var package in RuntimeConfiguration.GetAllPackagesToInstall())
            {
                // Collects the package configuration's functions plus the functions of every
                // file's product settings that target this package. The caller's filter then
                // decides which of them run.
                var functions = GetFunctions(package.Configuration)
                    .Concat(setupConfig.FileInformations.SelectMany(x => x.ProductSettings).Where(x => x.Product == package.Type).SelectMany(GetFunctions))
                    .Where(filter).ToList();
                // The functions run with the package's own variables only. A failure is logged but
                // does not stop the loop.
                if (!await FunctionsManager.ExecuteFunctions(functions, package.Variables))
                {
                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Beim Ausführen einer Funktion trat ein Fehler auf"), false);
                }
            }

            // Always true, even when functions failed.
            return true;
        }

        public async Task<bool> InstallProducts(Func<IComparablePath, BlockingProcess, Task<FileIsBlockedResult>> getFileIsBlockedAction)
        {
            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            var setupVariables = RuntimeConfiguration.GetSetupVariables();
            // The file database is extracted once for the whole run and removed in the finally
            // block below.
            var fileDatabase = await ExternProgramsManager.ExtractFileDatabase();
            try
            {
                // Per package: before-functions, then registry keys, then files, then ini files
                // and shortcuts, then the created-files record.
                foreach (var package in RuntimeConfiguration.GetAllPackagesToInstall())
                {
                    // Cancellation is checked only between packages; a package already started
                    // finishes or fails on its own.
                    if (RuntimeConfiguration.InstallationWasCanceled())
                    {
                        return false;
                    }

                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Installation von '{0}' begonnen", GetDisplayName(package)), false);
                    var variables = setupVariables.Concat(package.Variables ?? new List<Variable>()).ToList();
                    // Runs only the before-installation functions that are marked neither AtStart
                    // nor AtEnd; a failure is logged and installation goes on.
                    if (!await FunctionsManager.ExecuteFunctions(GetFunctions(package.Configuration).Where(x => x.ExecuteAtInstallation && x.Before && !x.AtStart && !x.AtEnd), package.Variables))
                    {
                        UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Fehler beim ausführen einer Funktion"), false);
                    }

                    // Registry keys are written and recorded before any file, so they stay in
                    // place even if a later file aborts the package.
                    await WriteRegistryKeys(package, variables);

                    // Collects the files this package creates; WriteIniFiles and CreateShortCuts
                    // add to it before it is stored for the package.
                    var extractionResult = new ExtractionResult();
                    foreach (var file in setupConfig.FileInformations)
                    {
                        foreach (var productSettings in file.ProductSettings.Where(x => x.Product == package.Type))
                        {
                            // Counted before the condition check, so skipped files still advance
                            // the progress.
                            ActualProgress++;
                            if (!string.IsNullOrEmpty(productSettings.Condition) && !RuntimeVariablesManager.ConditionMet(productSettings.Condition, variables))
                            {
                                continue;
                            }

                            // The configured target path with the variables substituted.
                            var targetPath = new ComparablePath(RuntimeVariablesManager.GetValue(productSettings.TargetPath.NormalizedPath, variables));
                            // A file that must not be skipped, or a user choice to cancel, ends
                            // the run at once. This package's ini files, shortcuts and
                            // created-files record are then not written.
                            if (!await InstallFile(package, file, productSettings, targetPath, fileDatabase, extractionResult, getFileIsBlockedAction))
                            {
                                return false;
                            }
                        }
                    }

                    await WriteIniFiles(package, variables, extractionResult);
                    await CreateShortCuts(package, variables, extractionResult);
                    // Makes this package's created files available to RemoveObsoleteOldFiles and
                    // CreatePackageInfo.
                    BackupManager.SetCreatedFilesByPackage(package.Type, extractionResult);
                }
            }
            finally
            {
                // The temporary file database is deleted on success, on cancellation and on
                // exceptions alike.
                if (!ComparablePath.IsNullOrEmpty(fileDatabase))
                {
                    await FileSystemManager.DeleteFile(fileDatabase, 1);
                }
            }

            return true;
        }

        /// <summary>
        /// Entpackt eine Datei; false, wenn die Installation abgebrochen werden soll.
        /// </summary>
        private async Task<bool> InstallFile(PackageSettings package, CollectedFile file, ProductSettings productSettings, IComparablePath targetPath, IComparablePath fileDatabase,
            ExtractionResult createdFiles, Func<IComparablePath, BlockingProcess, Task<FileIsBlockedResult>> getFileIsBlockedAction)
        {
            // The installation-time functions of this product setting: Before ones run now, After
            // ones only after a successful extraction.
            var fileFunctions = GetFunctions(productSettings).Where(x => x.ExecuteAtInstallation).ToList();
            if (!await FunctionsManager.ExecuteFunctionsWithPath(fileFunctions.Where(x => x.Before), targetPath, package.Variables))
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Fehler beim ausführen einer Funktion"), false);
            }

            // Eine gesperrte Datei wird so lange erneut geprüft, bis sie frei ist oder übersprungen bzw. die Installation abgebrochen wird.
            while (IsFileBlocked(targetPath))
            {
                // May be null when no blocking process is found.
                var blockingProcess = await ExternProgramsManager.GetBlockingProcess(targetPath);
                // Any answer other than the three handled here leaves the switch, and the loop
                // checks the file again.
                switch (await getFileIsBlockedAction(targetPath, blockingProcess))
                {
                    case FileIsBlockedResult.KillProcess:
                        // Without a known process nothing is killed, and the loop simply asks
                        // again.
                        if (blockingProcess != null)
                        {
                            await ExternProgramsManager.TryKillProcess(blockingProcess);
                        }

                        break;
                    case FileIsBlockedResult.CancelSetup:
                        return false;
                    case FileIsBlockedResult.AddToSkipList:
                        // A skipped file is not extracted and not recorded as created. It is
                        // handed to AddFileToDeleteAtInstallationEnd, and the run continues.
                        UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Die Datei '{0}' ist gesperrt und wurde übersprungen.", targetPath), false);
                        BackupManager.AddFileToDeleteAtInstallationEnd(targetPath);
                        return true;
                }
            }

            // Taken before extraction; it decides whether a backup is made and whether the file is
            // recorded as created or overwritten.
            var existed = FileSystemManager.FileExists(targetPath);
            // Stays NotFound when the backup or the extraction throws, so an exception counts as a
            // failed file.
            var extractionResult = FileExtractionResult.NotFound;
            try
            {
                // Only an existing file is backed up, and only when the NoBackup start parameter
                // is not set.
                if (existed && !RuntimeConfiguration.GetStartparameter().NoBackup)
                {
                    await BackupManager.BackupFile(targetPath, package.Type);
                }

                extractionResult = await InstallationLiteDbManager.ExtractFile(fileDatabase, targetPath, file.Hash);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Entpacken der Datei '{targetPath}'", targetPath);
            }

            // Eine Datei, die nicht entpackt werden konnte, bricht die Installation ab, wenn sie nicht übersprungen werden darf.
            if (extractionResult != FileExtractionResult.ExtractionSuccessful)
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Die Datei '{0}' konnte nicht installiert werden.", targetPath), false);
                // A setting that may be skipped continues the run without the file; any other
                // setting cancels the installation. Before-functions have already run at this
                // point, and after-functions are not run.
                return productSettings.CanBeSkipped;
            }

            if (productSettings.WriteProtected)
            {
                // The read-only flag is set after extraction; IsFileBlocked clears it again before
                // its check.
                FileSystemManager.GetFileInfo(targetPath).IsReadOnly = true;
            }

            // Takes the path off the list filled by AddFileToDeleteAtInstallationEnd, because the
            // file has now been installed.
            BackupManager.RemoveFileFromDeletionAtEnd(targetPath);
            // Permanent files are not recorded, so they never appear in the package's installed
            // files.
            if (!productSettings.Permanent)
            {
                // Exactly one of Created and Overwritten is true, depending on whether the file
                // existed before.
                createdFiles.FileExtractionResult.Add(new FileExtractionResultData { Path = targetPath, Created = !existed, Overwritten = existed, FileHash = file.Hash });
            }

            if (!await FunctionsManager.ExecuteFunctionsWithPath(fileFunctions.Where(x => x.After), targetPath, package.Variables))
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Fehler beim ausführen einer Funktion"), false);
            }

            return true;
        }

        /// <summary>
        /// Eine vorhandene Datei ist gesperrt, wenn sie sich nicht zum Schreiben öffnen lässt.
        /// </summary>
        private bool IsFileBlocked(IComparablePath path)
        {
            // A missing file can always be written, so it is never blocked.
            if (!FileSystemManager.FileExists(path))
            {
                return false;
            }

            try
            {
                // Clears the read-only flag first, so a write-protected file from an earlier run
                // is not mistaken for a locked one. The flag stays cleared afterwards.
                FileSystemManager.GetFileInfo(path).IsReadOnly = false;
                // The stream is disposed at once; opening it is the whole test.
                using (FileSystemManager.GetFileStream(path))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                // Only an IOException counts as blocked; any other exception leaves the method.
                return true;
            }
        }

        private async Task WriteRegistryKeys(PackageSettings package, List<Variable> variables)
        {
            // Only keys that were actually written end up in the package's record.
            var createdRegistryKeys = new List<RegistryValue>();
            foreach (var registryKey in package.RegistryKeys ?? new List<RegistryValue>())
            {
                // A key whose condition fails is neither written nor recorded.
                if (!string.IsNullOrEmpty(registryKey.Condition) && !RuntimeVariablesManager.ConditionMet(registryKey.Condition, variables))
                {
                    continue;
                }

                // A null value stays null; any other value has its variables substituted.
                var value = registryKey.Value == null ? null : RuntimeVariablesManager.GetValue(registryKey.Value, variables);
                Logger.LogInformation("Schreibe Registrykey '{root}\\{key}' und Value '{name}': {value}", registryKey.Root, registryKey.Key, registryKey.Name, value);
                // Only RegistryKeyResult.Error counts as a failure; every other result is recorded
                // as created.
                if (await RegistryManager.WriteKey(registryKey.Root, registryKey.Key, registryKey.Name, registryKey.Type, value) == RegistryKeyResult.Error)
                {
                    UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Der Registrykey '{0}' konnte nicht geschrieben werden.", registryKey.Key), false);
                    continue;
                }

                createdRegistryKeys.Add(new RegistryValue
                {
                    Root = registryKey.Root, Key = registryKey.Key, Name = registryKey.Name, Type = registryKey.Type, Value = value, Permanent = registryKey.Permanent
                });
            }

            // The record is handed over for the package type even when empty; CreatePackageInfo
            // reads it back later.
            BackupManager.SetCreatedRegistryKeyByPackage(package.Type, createdRegistryKeys);
        }

        /// <summary>
        /// Schreibt die Ini-Einträge des Paketes; vorhandene Schlüssel nur, wenn der Eintrag sie überschreiben darf.
        /// </summary>
        private async Task WriteIniFiles(PackageSettings package, List<Variable> variables, ExtractionResult extractionResult)
        {
            // Keyed by the resolved file path, so several entries for one ini file share one
            // IniData. That file is backed up, read and recorded once, and all files are written
            // together at the end.
            var iniFiles = new Dictionary<IComparablePath, IniData>();
            foreach (var iniFile in package.IniFiles ?? new List<IniFileDefinition>())
            {
                if (!string.IsNullOrEmpty(iniFile.Condition) && !RuntimeVariablesManager.ConditionMet(iniFile.Condition, variables))
                {
                    continue;
                }

                // The directory and the file name each have their variables substituted before
                // they are joined.
                var path = new ComparablePath(RuntimeVariablesManager.GetValue(iniFile.Directory, variables)).Combine(RuntimeVariablesManager.GetValue(iniFile.Name, variables));
                if (!iniFiles.TryGetValue(path, out var iniData))
                {
                    var existed = FileSystemManager.FileExists(path);
                    if (existed && !RuntimeConfiguration.GetStartparameter().NoBackup)
                    {
                        await BackupManager.BackupFile(path, package.Type);
                    }

                    // Starts from an empty IniData when the file does not exist or reading returns
                    // null.
                    iniData = (existed ? await IniFileManager.Read(path) : null) ?? new IniData();
                    iniFiles.Add(path, iniData);
                    FileSystemManager.EnsurePathExists(path.GetDirectoryName());
                    // The ini file is recorded as a created or overwritten file of the package,
                    // without a hash.
                    extractionResult.FileExtractionResult.Add(new FileExtractionResultData { Path = path, Created = !existed, Overwritten = existed });
                }

                // Makes sure the section exists before the indexer below reads it.
                iniData.Sections.AddSection(iniFile.Section);
                // Example: the key already holds a value and Overwrite is false, so the existing
                // value is kept; a missing key is always written.
                if (iniFile.Overwrite || !iniData[iniFile.Section].ContainsKey(iniFile.Key))
                {
                    iniData[iniFile.Section][iniFile.Key] = RuntimeVariablesManager.GetValue(iniFile.Value, variables);
                }
            }

            // Writes every collected file in one call after the loop, and is called even when no
            // entry applied.
            await IniFileManager.Write(iniFiles);
        }

        private async Task CreateShortCuts(PackageSettings package, List<Variable> variables, ExtractionResult extractionResult)
        {
            // The user's desktop and start-menu choices gate the shortcuts below.
            var options = RuntimeConfiguration.GetInstallationOptions();
            foreach (var shortCut in package.ShortCuts ?? new List<ShortCut>())
            {
                if (!string.IsNullOrEmpty(shortCut.Condition) && !RuntimeVariablesManager.ConditionMet(shortCut.Condition, variables))
                {
                    continue;
                }

                // Ohne Arbeitsverzeichnis kann das Ziel der Verknüpfung nicht gebildet werden.
                var workingDirectory = new ComparablePath(RuntimeVariablesManager.GetValue(shortCut.WorkingDirectory, variables));
                if (workingDirectory.IsEmptyOrWhitespace())
                {
                    continue;
                }

                // Example: a shortcut named "Tool" becomes the file "Tool.lnk".
                var name = shortCut.Name + ".lnk";
                var shortCutPaths = new List<IComparablePath>();
                // A desktop shortcut needs both its own flag and the user's option, and it goes to
                // the common desktop of all users.
                if (shortCut.AtDesktop && options.ShouldCreateDesktopIcons)
                {
                    shortCutPaths.Add(FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.CommonDesktopDirectory).Combine(name));
                }

                // Start-menu shortcuts go into a "<company> Software" subfolder of the Programs
                // folder, which is created when missing.
                if (shortCut.AtStartmenu && options.ShouldCreateProgramIcons)
                {
                    var programsPath = FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.Programs).Combine(Branding.CompanyName + " Software");
                    FileSystemManager.EnsurePathExists(programsPath);
                    shortCutPaths.Add(programsPath.Combine(name));
                }

                // A shortcut with neither target selected produces no paths and is silently passed
                // over.
                foreach (var shortCutPath in shortCutPaths)
                {
                    try
                    {
                        // An existing shortcut is backed up, without a package type, and deleted
                        // before the new one is created.
                        await BackupManager.BackupFile(shortCutPath);
                        await FileSystemManager.DeleteFile(shortCutPath);
                        // The target is the working directory combined with the shortcut's Target.
                        ExternProgramsManager.CreateDesktopShortcut(workingDirectory.Combine(shortCut.Target).NormalizedPath, workingDirectory.NormalizedPath, shortCutPath.NormalizedPath,
                            shortCut.Description, null, null);
                        // Recorded as created even when an older shortcut was replaced, because
                        // that one was deleted first.
                        extractionResult.FileExtractionResult.Add(new FileExtractionResultData { Path = shortCutPath, Created = true });
                    }
                    catch (Exception ex)
                    {
                        // A failed shortcut is only logged and not recorded; the remaining
                        // shortcuts are still created.
                        Logger.LogError(ex, "Die Verknüpfung '{shortCutPath}' konnte nicht erstellt werden", shortCutPath);
                    }
                }
            }
        }

        public async Task<bool> FinishIndependentProductInstallation()
        {
            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            var setupVariables = RuntimeConfiguration.GetSetupVariables();
            var success = true;
            // Only packages whose configuration defines an IndependentProduct are handled here.
            foreach (var package in RuntimeConfiguration.GetAllPackagesToInstall().Where(x => x.Configuration?.IndependentProduct != null))
            {
                var independentProduct = package.Configuration.IndependentProduct;
                var variables = setupVariables.Concat(package.Variables ?? new List<Variable>()).ToList();
                if (!string.IsNullOrEmpty(independentProduct.Condition) && !RuntimeVariablesManager.ConditionMet(independentProduct.Condition, variables))
                {
                    continue;
                }

                // Die eigene Produktinstanz wird nur eingetragen, wenn ihr Verzeichnis nach dem Entpacken existiert.
                var path = new ComparablePath(RuntimeVariablesManager.GetValue(independentProduct.TargetPath?.NormalizedPath, variables));
                // An empty path or a missing directory skips the product without counting as a
                // failure.
                if (path.IsEmptyOrWhitespace() || !FileSystemManager.DirectoryExists(path))
                {
                    continue;
                }

                // A separate single-instance installation record whose installation and app data
                // paths are both the product's directory, and which holds just this package.
                var information = new InstallationInformation
                {
                    InstallationspathAsString = path.NormalizedPath,
                    AppDataPathAsString = path.NormalizedPath,
                    IsSingleInstanceSetup = true,
                    IsSingleInstanceSetupThatCanBeUninstalled = independentProduct.CanBeUninstalled,
                    Installationdate = DateTime.Now,
                    VersionString = setupConfig.VersionString,
                    Localization = setupConfig.LanguageSettings?.Kuerzel,
                    SetupRegistryKeyName = setupConfig.RegistryKeyName,
                    Packages = new List<PackageInfo> { CreatePackageInfo(package, path, path) }
                };
                // Example: RegistryKeyName "X" and product name "Y" give SOFTWARE\<company>\X\Y
                // under HKLM.
                var key = $@"SOFTWARE\{Branding.CompanyName}\{setupConfig.RegistryKeyName}\{independentProduct.Name}";
                // The && short-circuits: if the information file cannot be written, no registry
                // values are set, and a failed path value skips the date. The &= keeps the result
                // false once a product has failed, while the loop goes on with the rest.
                success &= await InstallationInformationManger.Write(path, information)
                           && await RegistryManager.WriteKey("HKLM", key, "Installationspfad", "SZ", path.NormalizedPath) != RegistryKeyResult.Error
                           && await RegistryManager.WriteKey("HKLM", key, "Installationsdatum", "SZ", DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture)) != RegistryKeyResult.Error;
            }

            // True when no product was handled.
            return success;
        }

        /// <summary>
        /// Entfernt bei einem Update die Dateien der erneut installierten Pakete, die diese Installation nicht mehr angelegt hat.
        /// </summary>
        public async Task<bool> RemoveObsoleteOldFiles()
        {
            // The installation chosen for an update. A new installation has no packages here, so
            // there is nothing to remove.
            var installation = RuntimeConfiguration.GetInstallationInformation();
            if (installation?.Packages == null)
            {
                return true;
            }

            var packages = RuntimeConfiguration.GetAllPackagesToInstall().ToList();
            // Every path created or overwritten during this run.
            var newFiles = BackupManager.GetAllCreatedFiles().Select(x => x.Path).ToList();
            // Only old packages that are being installed again are cleaned; packages left out of
            // this run keep their files.
            foreach (var package in installation.Packages.Where(x => packages.Any(y => y.Type == x.Id)))
            {
                // Files the earlier installation listed that this run did not create or overwrite
                // again.
                foreach (var file in package.InstalledFilesFullPath.Where(x => x != null && !newFiles.Any(y => y.IsEqual(x))).ToList())
                {
                    // A file that cannot be deleted now is handed to
                    // AddFileToDeleteAtInstallationEnd; the step still returns true.
                    if (FileSystemManager.FileExists(file) && !await FileSystemManager.DeleteFile(file, 1))
                    {
                        BackupManager.AddFileToDeleteAtInstallationEnd(file);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Schreibt die Installationsinformationen und den Instanzschlüssel; ein Update behält seine Instanznummer.
        /// </summary>
        public async Task<bool> FinishInstallation()
        {
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Schließe Installation ab"), false);
            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            var options = RuntimeConfiguration.GetInstallationOptions();
            // Null for a new installation; set for an update.
            var selectedInstallation = RuntimeConfiguration.GetInstallationInformation();
            var installPath = GetInstallationPath();
            var appDataPath = FileSystemManager.GetAppDataPath(installPath);
            var setupVariables = RuntimeConfiguration.GetSetupVariables();

            var information = new InstallationInformation
            {
                InstallationspathAsString = installPath.NormalizedPath,
                AppDataPathAsString = appDataPath?.NormalizedPath,
                InstanceNumber = selectedInstallation == null || selectedInstallation.IsLegacyInstallation ? null : selectedInstallation.InstanceNumber,
                Installationdate = DateTime.Now,
                VersionString = setupConfig.VersionString,
                StandardXmlVersionString = selectedInstallation?.StandardXmlVersionString,
                Localization = setupConfig.LanguageSettings?.Kuerzel,
                IsServerInstallation = options.IsServerInstallation,
                IsWorkplaceInstallation = options.IsWorkplaceInstallation,
                ShouldCreateDesktopIcons = options.ShouldCreateDesktopIcons,
                ShouldCreateStartMenuIcons = options.ShouldCreateProgramIcons,
                ShouldRegisterComServer = options.ShouldRegisterAsProgramsComServer,
                CreateSystemRestorePoint = options.CreateSystemRestorePoint,
                CheckOpenProcesses = setupConfig.CheckOpenProcesses,
                SqlInstanceName = options.SqlInstanceName,
                IsSingleInstanceInstallation = setupConfig.IsSingleInstanceInstallation,
                NameOfSingleInstanceInstallation = setupConfig.SingleInstanceName ?? string.Empty,
                SetupRegistryKeyName = setupConfig.RegistryKeyName,
                Packages = RuntimeConfiguration.GetAllPackagesToInstall().Select(x =>
                {
                    // The installed files and registry entries of each package come from what
                    // InstallProducts recorded for it.
                    var packageInfo = CreatePackageInfo(x, installPath, appDataPath);
                    // The same visibility condition SelectInstallationViaStartparameter uses to
                    // choose the packages of a new installation.
                    packageInfo.IsVisible = RuntimeVariablesManager.ConditionMet(x.GetVisibleInProductsList(), setupVariables.Concat(x.Variables ?? new List<Variable>()));
                    return packageInfo;
                }).ToList()
            };

            if (string.IsNullOrEmpty(information.InstanceNumber))
            {
                // A negative result means the registry key could not be created. The step then
                // fails, and no information is written.
                var instanceNumber = await RegistryManager.WriteNewInstallationRegistryKey(setupConfig.RegistryKeyName, installPath);
                if (instanceNumber < 0)
                {
                    return false;
                }

                // Example: a returned 3 becomes the instance number "3".
                information.InstanceNumber = instanceNumber.ToString();
            }

            // Merged with the setup's packages; the result is kept for CreateUninstall.
            Installation = await InstallationInformationManger.Merge(installPath, information, setupConfig.Packages);
            return await InstallationInformationManger.Write(installPath, Installation);
        }

        private PackageInfo CreatePackageInfo(PackageSettings package, IComparablePath installPath, IComparablePath appDataPath)
        {
            // VersionString falls back to the setup's version when the package has none.
            var packageInfo = new PackageInfo
            {
                Id = package.Type,
                VersionString = package.VersionString ?? RuntimeConfiguration.GetSetupConfiguration().VersionString,
                InternVersionString = package.InternVersionString,
                SingleInstanceInstallationRegistryKeyName = package.RegistryKeyName,
                IsInstalled = true,
                InstalledFiles = BackupManager.GetCreatedFilesByPackage(package.Type).FileExtractionResult
                    .Where(x => x.Created || x.Overwritten)
                    .Select(x => ToInstalledFile(x, installPath, appDataPath)).ToList(),
                CreatedRegistryEntries = BackupManager.GetCreatedRegistryKeysByPackage(package.Type).Where(x => !x.Permanent).ToList()
            };
            packageInfo.SetInstallationpaths(installPath, appDataPath);
            return packageInfo;
        }

        /// <summary>
        /// Dateien unter dem Installations- bzw. AppData-Pfad werden relativ zu diesem gespeichert, alle anderen mit vollem Pfad.
        /// </summary>
        private static InstalledFile ToInstalledFile(FileExtractionResultData file, IComparablePath installPath, IComparablePath appDataPath)
        {
            // The installation path is checked first, so a file under both paths is stored
            // relative to the installation path.
            if (file.Path.StartsWith(installPath))
            {
                // Example: with installation path C:\P, the file C:\P\bin\a.dll is stored with
                // type Installation and the part after C:\P as its path.
                return new InstalledFile { PathType = InstalledFilePathType.Installation, InternPath = file.Path.TrimFromStart(installPath).NormalizedPath, FileHash = file.FileHash };
            }

            if (!ComparablePath.IsNullOrEmpty(appDataPath) && file.Path.StartsWith(appDataPath))
            {
                return new InstalledFile { PathType = InstalledFilePathType.AppData, InternPath = file.Path.TrimFromStart(appDataPath).NormalizedPath, FileHash = file.FileHash };
            }

            // Files outside both paths, such as shortcuts on the desktop, keep their full path.
            return new InstalledFile { PathType = InstalledFilePathType.AbsoluterPfad, InternPath = file.Path.NormalizedPath, FileHash = file.FileHash };
        }

        /// <summary>
        /// Trägt die Installation mit ihren Paketen in die Datenbank des Uninstallers ein.
        /// </summary>
        public async Task<bool> CreateUninstall()
        {
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Erstelle Deinstallationsinformationen"), false);
            // Uses the information FinishInstallation kept in this run, otherwise reads it from
            // the installation path.
            var information = Installation ?? await InstallationInformationManger.Read(GetInstallationPath());
            if (information == null)
            {
                // Without installation information nothing can be registered, and the step fails.
                return false;
            }

            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            // Only the setup's packages whose type appears among the installed package ids are
            // passed on.
            var packages = setupConfig.Packages.Where(x => information.Packages.Any(y => y.Id == x.Type)).ToList();
            return await UninstallInformationsManager.AddOrUpdateInstallation(setupConfig, information, RuntimeConfiguration.GetIcons(), packages);
        }

        /// <summary>
        /// Legt bei einer Serverinstallation die Setupdatei unter 'Setup' im Installationsverzeichnis ab und entfernt die älteren.
        /// </summary>
        public async Task<bool> CopySetupToTarget()
        {
            var setupPath = RuntimeInformations.GetSetupPath();
            // A workplace installation, or a setup path that is unknown or missing, has nothing to
            // copy and counts as success.
            if (!RuntimeConfiguration.GetInstallationOptions().IsServerInstallation || ComparablePath.IsNullOrEmpty(setupPath) || !FileSystemManager.FileExists(setupPath))
            {
                return true;
            }

            var setupConfig = RuntimeConfiguration.GetSetupConfiguration();
            var targetDirectory = GetInstallationPath().Combine("Setup");
            FileSystemManager.EnsurePathExists(targetDirectory);
            // Deletes every earlier setup executable matching the company pattern, top directory
            // only; the results of the deletions are not checked.
            foreach (var oldSetup in FileSystemManager.GetFilesInDirectory(targetDirectory, Branding.CompanyName + "_Setup_*.exe", SearchOption.TopDirectoryOnly).ToList())
            {
                await FileSystemManager.DeleteFile(oldSetup);
            }

            // Only exactly "D" becomes "DE". The copy is named <company>_Setup_<version>_DE.exe,
            // for example.
            var kuerzel = setupConfig.LanguageSettings.Kuerzel == "D" ? "DE" : setupConfig.LanguageSettings.Kuerzel;
            return await FileSystemManager.CopyFile(setupPath, targetDirectory.Combine($"{Branding.CompanyName}_Setup_{setupConfig.Version}_{kuerzel}.exe"));
        }

        /// <summary>
        /// Kopiert bei einer Serverinstallation den Ordner 'Partner' neben dem Setup ins Installationsverzeichnis und die Datendateien (*.cbm, *.fhd) nach 'Daten' im AppData-Pfad.
        /// </summary>
        public async Task<bool> CopyPartnerData()
        {
            // Partner data is copied only for a server installation; otherwise the step succeeds
            // without doing anything.
            if (!RuntimeConfiguration.GetInstallationOptions().IsServerInstallation)
            {
                return true;
            }

            var success = true;
            var setupDirectory = RuntimeInformations.GetSetupDirectory();
            var installPath = GetInstallationPath();
            var partnerDirectory = setupDirectory.Combine("Partner");
            // A missing Partner folder is skipped without error.
            if (FileSystemManager.DirectoryExists(partnerDirectory))
            {
                foreach (var file in FileSystemManager.GetFilesInDirectory(partnerDirectory, "*.*", SearchOption.AllDirectories).ToList())
                {
                    // Keeps the relative layout: Partner\sub\a.txt beside the setup becomes
                    // Partner\sub\a.txt in the installation path.
                    var targetPath = installPath.Combine("Partner").Combine(file.TrimFromStart(partnerDirectory));
                    FileSystemManager.EnsurePathExists(targetPath.GetDirectoryName());
                    // A failed copy makes the result false, but the remaining files are still
                    // copied.
                    success &= await FileSystemManager.CopyFile(file, targetPath);
                }
            }

            var dataDirectory = FileSystemManager.GetAppDataPath(installPath).Combine("Daten");
            // Only *.cbm and *.fhd files directly beside the setup are copied; subfolders are not
            // searched.
            foreach (var file in FileSystemManager.GetFilesInDirectory(setupDirectory, "*.cbm", SearchOption.TopDirectoryOnly)
                         .Concat(FileSystemManager.GetFilesInDirectory(setupDirectory, "*.fhd", SearchOption.TopDirectoryOnly)).ToList())
            {
                // The data folder is created only when at least one such file exists.
                FileSystemManager.EnsurePathExists(dataDirectory);
                success &= await FileSystemManager.CopyFile(file, dataDirectory.Combine(file.GetFileName()));
            }

            return success;
        }

        public void SetInstallationDone()
        {
            // Logs the completion message to the user protocol before marking the installation as
            // done.
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Die Installation wurde abgeschlossen."), false);
            IsDone = true;
        }

        public bool IsInstallationDone() => IsDone;

        public async Task<double> GetActualProgress()
        {
            // Returns control to the caller before reading the counter.
            await Task.Yield();
            return ActualProgress;
        }

        /// <summary>
        /// Eine Einheit je Datei der zu installierenden Pakete.
        /// </summary>
        public async Task<double> CalculateMaxProgress()
        {
            // Returns control to the caller before counting.
            await Task.Yield();
            var packages = RuntimeConfiguration.GetAllPackagesToInstall().Select(x => x.Type).ToList();
            // Example: two files each with a setting for package A, and one with a setting for B;
            // installing only A gives 2.
            return RuntimeConfiguration.GetSetupConfiguration().FileInformations.SelectMany(x => x.ProductSettings).Count(x => packages.Contains(x.Product));
        }

        public async Task<bool> ExecuteCheck(Func<ExecuteCheckResult, Task<bool>> checkFunction)
        {
            var success = true;
            foreach (var package in RuntimeConfiguration.GetAllPackagesToInstall())
            {
                // Only the checks marked for installation are run.
                var checks = package.Configuration.ExecuteCheck.Where(x => x.ExecuteAtInstallation).ToList();
                if (checks.Any())
                {
                    // A failed check makes the result false, but the checks of the remaining
                    // packages still run; checkFunction decides about each failed check.
                    success &= await FunctionsManager.ExecuteFunctions(checks, package.Variables, checkFunction);
                }
            }

            return success;
        }

        private IComparablePath GetInstallationPath()
        {
            // Throws InvalidOperationException when no installation path is marked as the main
            // path.
            return new ComparablePath(RuntimeConfiguration.GetInstallationOptions().InstallationsPath.First(x => x.IsMainPath).Path);
        }

        private string GetDisplayName(PackageSettings package)
        {
            // The display name for the current localization name; without a configuration, names
            // or a match it falls back to the package type.
            return package.Configuration?.DisplayNames?.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value ?? package.Type;
        }

        private static IEnumerable<SetupFunction> GetFunctions(InstallableProduct product)
        {
            if (product == null)
            {
                // A package or product setting without configuration has no functions.
                return Enumerable.Empty<SetupFunction>();
            }

            // Joins the function lists in this fixed order, which is the order FunctionsManager
            // receives them in. Each list must be non-null, or Concat throws.
            return product.Functions.Concat(product.ExecuteFile).Concat(product.RegisterAssembly).Concat(product.WindowsServiceFunction).Concat(product.RegisterDll)
                .Concat(product.UnregisterDll).Concat(product.TestXmlVersion).Concat(product.DeleteDirectory).Concat(product.DeleteFile).Concat(product.MoveFile);
        }
    }
}
