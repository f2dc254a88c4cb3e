/*
 * Records what an installation changes so that it can be undone. File contents are stored through
 * the database manager in collections named after a package identifier, INI files are also parsed
 * and kept in memory as first read, and registry values are read and stored the same way. Packages
 * report the files and registry keys they created, and these are held per identifier in concurrent
 * dictionaries. RestoreStateBeforeInstallation uses these records to delete what was created and
 * then write the backups back. A separate pair of lists collects files and directories to delete
 * once installation ends.
 */
using IniParser.Model;

using Microsoft.Extensions.Logging;
using Microsoft.Win32;

using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;

using System.Collections.Concurrent;

using Uebersetzung = IxveNor.Translation.Text.Uebersetzung;

namespace IxveNor.Setup.Manager.Manager
{
    public class BackupManager : IBackupManager
    {
        /// <summary>
        /// Paths waiting for TryDeleteSkippedFilesAndDirectories; as plain lists they keep
        /// duplicates, and Remove drops only the first match.
        /// </summary>
        private readonly List<IComparablePath> TryDeleteFilesAtInstallationEnd = new();
        private readonly List<IComparablePath> TryDeleteDirectoriesAtInstallationEnd = new();

        /// <summary>
        /// Files each package reported, keyed by identifier; the restore reads them to decide what
        /// to delete.
        /// </summary>
        private ConcurrentDictionary<string, ExtractionResult> CreatedFilesPerIdentifier { get; } = new ConcurrentDictionary<string, ExtractionResult>();
        private ConcurrentDictionary<string, IEnumerable<RegistryValue>> CreatedRegistryKeysPerIdentifier { get; } = new ConcurrentDictionary<string, IEnumerable<RegistryValue>>();
        /// <summary>
        /// Parsed INI content keyed by path, holding the first version read for each path.
        /// </summary>
        private ConcurrentDictionary<IComparablePath, IniData> IniFileContentBeforeInstallation { get; } = new ConcurrentDictionary<IComparablePath, IniData>();

        private ILiteDbManager LiteDbManager { get; }
        private ILogger Logger { get; }
        private IFileSystemManager FileSystemManager { get; }
        private IRegistryManager RegistryManager { get; }
        private IIniFileManager IniFileManager { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IUserProtocollLogger UserProtocollLogger { get; set; }

        public BackupManager(ILogger logger, IUserProtocollLogger userProtocollLogger, IFileSystemManager fileSystemManager, ILiteDbManager liteDbManager, IRegistryManager registryManager, IIniFileManager iniFileManager, IRuntimeInformations runtimeInformations)
        {
            this.Logger = logger;
            this.FileSystemManager = fileSystemManager;
            this.LiteDbManager = liteDbManager;
            this.RegistryManager = registryManager;
            this.IniFileManager = iniFileManager;
            this.RuntimeInformations = runtimeInformations;
            this.UserProtocollLogger = userProtocollLogger;
        }

        #region Sichern

        /// <summary>
        /// Leaves out .slog files, snapshots every INI file among the rest, then stores the
        /// remaining files in the collection "Backup_" + identifier and returns the database call's
        /// result.
        /// </summary>
        public async Task<bool> BackupFiles(string identifier, IEnumerable<IComparablePath> paths)
        {
            var files = paths.Where(x => x.GetExtension(true) != ".slog");

            foreach (var path in files)
            {
                this.Logger.LogDebug("Sichere Datei '{path}'", path);

                await this.SaveIniFileContent(path);
            }

            return await this.LiteDbManager.SaveFilesToDatabase("Backup_" + identifier, files, "Backup");
        }

        /// <summary>
        /// Missing files and .slog files count as success without anything being stored. Without an
        /// identifier the file goes to the shared "CommonBackup" collection, otherwise to "Backup_"
        /// + identifier, e.g. "Backup_Core" for identifier "Core".
        /// </summary>
        public async Task<bool> BackupFile(IComparablePath path, string? identifier = null)
        {
            if (path.GetExtension(true) == ".slog")
            {
                return true;
            }

            if (!this.FileSystemManager.FileExists(path))
            {
                return true;
            }

            this.Logger.LogDebug("Sichere Datei '{path}'", path);

            await this.SaveIniFileContent(path);
            return await this.LiteDbManager.SaveFileToDatabase(identifier == null ? "CommonBackup" : "Backup_" + identifier, path, "Backup");
        }

        public async Task<bool> BackupFilesInDirectory(string identifier, IComparablePath path)
        {
            // Collects files matching *.slog in the directory and all subdirectories; each is
            // checked for INI content before the batch is saved to "Backup_" + identifier.
            var files = this.FileSystemManager.GetFilesInDirectory(path, "*.slog", SearchOption.AllDirectories);

            foreach (var file in files)
            {
                this.Logger.LogDebug("Sichere Datei '{path}'", file);

                await this.SaveIniFileContent(file);
            }

            return await this.LiteDbManager.SaveFilesToDatabase("Backup_" + identifier, files, "Backup");
        }

        /// <summary>
        /// Reads the current value of each listed registry entry and saves them as one batch, keyed
        /// by key path, in "Backup_Registry_" + identifier. An entry whose key cannot be opened, or
        /// whose read throws, is left out and the rest continue, so the batch may be empty.
        /// </summary>
        public async Task<bool> SaveRegistryEntries(string identifier, IEnumerable<RegistryValue> registryEntries)
        {
            var registryData = new List<KeyValuePair<string, object>>();

            foreach (var registryEntry in registryEntries)
            {
                try
                {
                    this.Logger.LogDebug("Sichere RegistryKey '{registryEntry}'", registryEntry);

                    var hive = this.RegistryManager.RootStringToHive(registryEntry.Root);
                    var key = this.RegistryManager.OpenKey(hive, registryEntry.Key);
                    if (key == null)
                    {
                        continue;
                    }

                    // Root, Type and Name are stored with the value so RestoreRegistryEntries can
                    // write it back without the original RegistryValue.
                    var value = new RegistryKeyBackup()
                    {
                        Value = key.GetValue(registryEntry.Name),
                        Name = registryEntry.Name,
                        Key = registryEntry.Key,
                        Root = registryEntry.Root,
                        Type = registryEntry.Type
                    };

                    registryData.Add(new KeyValuePair<string, object>(registryEntry.Key, value));
                }
                catch (Exception ex)
                {
                    this.Logger.LogError(ex, "Fehler bei der Sicherung des Registrykeys '{key}'", registryEntry.Key);
                }
            }

            return await this.LiteDbManager.SaveKeyValuePairsToDatabase("Backup_Registry_" + identifier, registryData);
        }

        #endregion

        #region Löschen

        public void AddFileToDeleteAtInstallationEnd(IComparablePath fullPath)
        {
            this.TryDeleteFilesAtInstallationEnd.Add(fullPath);
        }

        /// <summary>
        /// Iterates copies of both lists, so entries added or removed during the awaited deletions
        /// don't break the loops. Files go first; a file DeleteFile reports as not deleted is
        /// written to the user protocol, directory results are not checked, and true is returned in
        /// every case.
        /// </summary>
        public async Task<bool> TryDeleteSkippedFilesAndDirectories()
        {
            foreach (var file in this.TryDeleteFilesAtInstallationEnd.ToList())
            {
                if (!await this.FileSystemManager.DeleteFile(file, 5))
                {
                    this.UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Die Datei '{0}' konnte trotz mehrfacher Versuche nicht gelöscht werden.", file), false);
                }
            }

            foreach (var directory in this.TryDeleteDirectoriesAtInstallationEnd.ToList())
            {
                await this.FileSystemManager.DeleteDirectory(directory, true);
            }

            return true;
        }

        public void AddDirectoryToDeleteAtInstallationEnd(IComparablePath fullPath)
        {
            this.TryDeleteDirectoriesAtInstallationEnd.Add(fullPath);
        }

        /// <summary>
        /// Keeps a file off the deletion lists together with every folder above it: for
        /// C:\A\B\f.txt the file entry and the directory entries C:\A\B, C:\A and so on upward are
        /// dropped, so no folder deleted at the end can take the file with it.
        /// </summary>
        public void RemoveFileFromDeletionAtEnd(IComparablePath targetPath)
        {
            this.TryDeleteFilesAtInstallationEnd.Remove(targetPath);

            var directory = targetPath.GetDirectoryName();
            while (!directory.IsEmptyOrWhitespace())
            {
                this.TryDeleteDirectoriesAtInstallationEnd.Remove(directory);
                // The directory is read as a file entry, so its parent is found also when its name
                // has a dot; the loop ends at the root, whose parent is itself or empty.
                var parent = new ComparablePath(directory.NormalizedPath, true).GetDirectoryName();
                if (parent.IsEqual(directory))
                {
                    break;
                }

                directory = parent;
            }
        }

        #endregion

        #region Erstellte Dateien

        /// <summary>
        /// TryAdd keeps an existing entry, so a second call with the same identifier leaves the
        /// first result in place; AddCreatedFilesByPackage extends one instead.
        /// </summary>
        public void SetCreatedFilesByPackage(string identifier, ExtractionResult extracedFiles)
        {
            this.CreatedFilesPerIdentifier.TryAdd(identifier, extracedFiles);
        }

        /// <summary>
        /// Takes the package's result out of the dictionary, or starts an empty one, appends the
        /// path marked as created, and stores it again.
        /// </summary>
        public void AddCreatedFilesByPackage(string identifier, IComparablePath filePath)
        {
            if (!this.CreatedFilesPerIdentifier.TryRemove(identifier, out var createdFiles))
            {
                createdFiles = new ExtractionResult();
            }

            createdFiles.FileExtractionResult.Add(new FileExtractionResultData()
            {
                Path = filePath,
                Created = true,
            });

            this.CreatedFilesPerIdentifier.TryAdd(identifier, createdFiles);
        }

        /// <summary>
        /// An unknown identifier gives a new empty ExtractionResult rather than null, so callers
        /// can enumerate without a check.
        /// </summary>
        public ExtractionResult GetCreatedFilesByPackage(string identifier)
        {
            if (!this.CreatedFilesPerIdentifier.TryGetValue(identifier, out var files))
            {
                var result = new ExtractionResult();
                return result;
            }

            return files;
        }

        public IEnumerable<FileExtractionResultData> GetAllCreatedFiles()
        {
            var files = new List<FileExtractionResultData>();

            // Keys are enumerated as a snapshot; TryGetValue then tolerates an identifier that is
            // absent by the time it is read.
            foreach (var identifier in this.CreatedFilesPerIdentifier.Keys)
            {
                if (this.CreatedFilesPerIdentifier.TryGetValue(identifier, out var fileResult))
                {
                    files.AddRange(fileResult.FileExtractionResult);
                }
            }

            return files;
        }

        #endregion

        #region Erstellte Registry Keys

        /// <summary>
        /// As with files, the first list registered for an identifier wins and later calls are
        /// ignored.
        /// </summary>
        public void SetCreatedRegistryKeyByPackage(string identifier, IEnumerable<RegistryValue> registryKeys)
        {
            this.CreatedRegistryKeysPerIdentifier.TryAdd(identifier, registryKeys);
        }

        public IEnumerable<RegistryValue> GetCreatedRegistryKeysByPackage(string identifier)
        {
            if (!this.CreatedRegistryKeysPerIdentifier.TryGetValue(identifier, out var registrykeys))
            {
                return Enumerable.Empty<RegistryValue>();
            }

            return registrykeys;
        }

        #endregion

        #region Ini-Dateien

        /// <summary>
        /// Reads only paths whose extension, without the dot, equals "ini" in any case. The first
        /// successful read of a path is kept, so backing the same file up again does not replace
        /// its pre-installation content; read errors are logged and true is still returned.
        /// </summary>
        private async Task<bool> SaveIniFileContent(IComparablePath path)
        {
            if (path.GetExtension(false).ToLower() == "ini")
            {
                try
                {
                    var iniData = await this.IniFileManager.Read(path);
                    if (iniData != null)
                    {
                        this.IniFileContentBeforeInstallation.TryAdd(path, iniData);
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.LogError(ex, "Die Daten aus der Ini-Datei {path} konnten nicht gesichert werden", path);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the snapshot SaveIniFileContent took, or null if the file was never backed up as
        /// INI or could not be read.
        /// </summary>
        public IniData? GetIniFileData(IComparablePath filePath)
        {
            if (this.IniFileContentBeforeInstallation.TryGetValue(filePath, out var value))
            {
                return value;
            }

            return null;
        }

        #endregion

        #region Wiederherstellung

        /// <summary>
        /// Removes the Backup folder under the executing directory, the one
        /// RestoreStateBeforeInstallation scans for .db files, and reports true whether or not it
        /// existed.
        /// </summary>
        public async Task<bool> DeleteBackups()
        {
            var path = this.RuntimeInformations.GetExecutingDirectory().Combine("Backup");

            if (this.FileSystemManager.DirectoryExists(path))
            {
                await this.FileSystemManager.DeleteDirectory(path, true);
            }

            return true;
        }

        /// <summary>
        /// Undoes in a fixed order: deletes each file recorded as created or overwritten, removes
        /// their folders that now hold no files, deletes registry keys packages created, and only
        /// then extracts files and registry values from each .db backup. Deleting first keeps the
        /// restored originals of overwritten files and values from being removed again by the
        /// cleanup.
        /// </summary>
        public async Task<bool> RestoreStateBeforeInstallation()
        {
            try
            {
                this.Logger.LogDebug("Stelle Zustandes vor der Installation wieder her");

                var possiblyCreatedDirectories = new List<IComparablePath>();

                // A failure on one file is logged and the loop moves on; the folder of that file
                // is not recorded.
                foreach (var file in this.GetAllCreatedFiles().Where(x => x.Created || x.Overwritten).Select(x => x.Path))
                {
                    try
                    {
                        await this.FileSystemManager.DeleteFile(file);
                        possiblyCreatedDirectories.Add(file.GetDirectoryName());
                    }
                    catch (Exception ex)
                    {
                        this.Logger.LogError(ex, "Fehler beim Wiederherstellen des Zustandes vor der Installation");
                    }
                }

                // Only each deleted file's own folder is checked; one holding nothing but empty
                // subfolders counts as empty and is removed recursively, while its parent stays.
                foreach (var possiblyCreatedDirectory in possiblyCreatedDirectories.Distinct())
                {
                    if (this.FileSystemManager.DirectoryExists(possiblyCreatedDirectory))
                    {
                        if (!this.FileSystemManager.GetFilesInDirectory(possiblyCreatedDirectory, "*.*", SearchOption.AllDirectories).Any())
                        {
                            await this.FileSystemManager.DeleteDirectory(possiblyCreatedDirectory, true);
                        }
                    }
                }

                await this.DeleteCreatedRegistryKeys();

                foreach (var productBackup in this.FileSystemManager.GetFilesInDirectory(this.RuntimeInformations.GetExecutingDirectory().Combine("Backup"), "*.db", SearchOption.AllDirectories))
                {
                    await this.LiteDbManager.ExtractFilesFromDatabase(productBackup);
                    await this.RestoreRegistryEntries(productBackup);
                }
            }
            catch (Exception ex)
            {
                // Reached when a step outside the per-item handlers throws, such as listing the
                // backup folder; the remaining steps are skipped and true is still returned.
                this.Logger.LogError(ex, "Fehler beim Wiederherstellen des Zustandes vor der Installation");
            }

            return true;
        }

        /// <summary>
        /// Deletes every value recorded through SetCreatedRegistryKeyByPackage by root, key and
        /// name; a failing delete is logged and the next one continues.
        /// </summary>
        private async Task<bool> DeleteCreatedRegistryKeys()
        {
            foreach (var registryKeys in this.CreatedRegistryKeysPerIdentifier)
            {
                foreach (var registryKey in registryKeys.Value)
                {
                    try
                    {
                        await this.RegistryManager.DeleteKey(registryKey.Root, registryKey.Key, registryKey.Name);
                    }
                    catch (Exception ex)
                    {
                        this.Logger.LogError(ex, "Fehler beim Löschen des Registrykeys Root: {root}, Key: {key}, Name: {name}", registryKey.Root, registryKey.Key, registryKey.Name);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the key/value pairs from one backup database and writes each back; a failure on
        /// one entry is logged and the rest continue.
        /// </summary>
        private async Task<bool> RestoreRegistryEntries(IComparablePath productBackup)
        {
            var registryData = await this.LiteDbManager.GetRegistryKeysFromDatabase(productBackup);
            foreach (var registryKeyData in registryData)
            {
                try
                {
                    // Entries that are not RegistryKeyBackup are skipped. The value goes back in
                    // the text form WriteKey reads: numbers as invariant text, lists joined by '|'.
                    if (registryKeyData.Value is not RegistryKeyBackup registryBackup)
                    {
                        continue;
                    }

                    await this.RegistryManager.WriteKey(registryBackup.Root, registryBackup.Key, registryBackup.Name, registryBackup.Type,
                        registryBackup.Value is IEnumerable<object> lines ? string.Join("|", lines) : Convert.ToString(registryBackup.Value, System.Globalization.CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    this.Logger.LogError(ex, "Fehler beim Wiederherstellen eines Registrykeys");
                }
            }

            return true;
        }

        #endregion
    }
}
