using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IniParser.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Records what the setup creates and backs up, per package identifier, so the machine can be
    /// restored to its state before installation or the leftovers deleted afterwards.
    /// </summary>
    public interface IBackupManager
    {
        /// <summary>
        /// Returns all the files and directories which are created during the setup.
        /// </summary>
        /// <returns>All created files and directories.</returns>
        IEnumerable<FileExtractionResultData> GetAllCreatedFiles();
        /// <summary>
        /// Backs up several paths under one identifier; the result reports whether the backup
        /// succeeded.
        /// </summary>
        Task<bool> BackupFiles(string identifier, IEnumerable<IComparablePath> paths);

        /// <summary>
        /// Creates a backup of the file content.
        /// </summary>
        /// <param name="path">The original file path.</param>
        /// <param name="identifier">a unique idenfier like package id to find the file content for a product.</param>
        /// <returns><c>true</c> if the backup could be created else <c>false</c>.</returns>
        Task<bool> BackupFile(IComparablePath path, string identifier = null);

        /// <summary>
        /// Backups all the files in a directory.
        /// </summary>
        /// <param name="path">The path to the directory.</param>
        Task<bool> BackupFilesInDirectory(string identifier, IComparablePath path);

        /// <summary>
        /// Saves registry value in the package data.
        /// </summary>
        /// <param name="registryEntries">The registry entries.</param>
        /// <param name="identifier">a unique idenfier like package id to find the file content for a product.</param>
        Task<bool> SaveRegistryEntries(string identifier, IEnumerable<RegistryValue> registryEntries);

        /// <summary>
        /// Adds a file ot the delete at the end list.
        /// This method should only be called for files which do not contribute to a clean state after the setup.
        /// </summary>
        /// <param name="fullPath">The path of the file to delete later (must be a full path).</param>
        void AddFileToDeleteAtInstallationEnd(IComparablePath fullPath);
        /// <summary>
        /// Directory counterpart of AddFileToDeleteAtInstallationEnd; the path must be a full path
        /// so it can be found again when the deletion runs.
        /// </summary>
        void AddDirectoryToDeleteAtInstallationEnd(IComparablePath fullPath);
        /// <summary>
        /// Runs at the end of the installation over the collected files and directories; "Try"
        /// means a path that cannot be deleted is reported through the result rather than thrown.
        /// </summary>
        Task<bool> TryDeleteSkippedFilesAndDirectories();
        /// <summary>
        /// Takes a path off the end-of-installation deletion list, for a file that turned out to be
        /// needed after all.
        /// </summary>
        void RemoveFileFromDeletionAtEnd(IComparablePath targetPath);
        /// <summary>
        /// Created files and registry keys are stored per package identifier, so one package's
        /// results can be looked up without touching the others.
        /// </summary>
        void SetCreatedFilesByPackage(string identifier, ExtractionResult extracedFiles);
        ExtractionResult GetCreatedFilesByPackage(string identifier);
        void SetCreatedRegistryKeyByPackage(string identifier, IEnumerable<RegistryValue> registryKeys);
        IEnumerable<RegistryValue> GetCreatedRegistryKeysByPackage(string identifier);
        void AddCreatedFilesByPackage(string identifier, IComparablePath filePath);
        IniData GetIniFileData(IComparablePath filePath);
        /// <summary>
        /// Deleting the backups removes what RestoreStateBeforeInstallation restores from, so this
        /// call belongs after the installation is known to have succeeded.
        /// </summary>
        Task<bool> DeleteBackups();
        Task<bool> RestoreStateBeforeInstallation();
    }
}
