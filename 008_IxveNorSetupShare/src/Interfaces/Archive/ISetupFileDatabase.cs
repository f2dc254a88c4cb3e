using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.Collections.Generic;
namespace IxveNor.Setup.Share.Interfaces.Archive
{
    /// <summary>
    /// Database embedded in the setup that holds packages, installation information and backups.
    /// </summary>
    public interface ISetupFileDatabase : IFileDatabase
    {
        ISetup GetSetupinformationen(System.IO.Stream stream);

        /// <summary>
        /// When extraction is impossible, entpackenNichtMoeglichAction is called with a log action,
        /// the translation function and the temp folder change result, so the user can pick another
        /// temp folder. uebersetzung translates the messages.
        /// </summary>
        ComparablePath ExtractPayload(System.IO.Stream stream, ComparablePath fileName, ComparablePath tempFilePath, ISetupExternalMethods methoden, Func<string, string> uebersetzung, Action<Action<string>, Func<string, string>, TempFolderChangeResult> entpackenNichtMoeglichAction);

        /// <summary>
        /// Extrahiert Produktinformationen aus der Datenbank
        /// LiteDB unterstützt nicht den zufälligen Zugriff auf mehrere Dateien.
        /// (es wird eine Verknüpfungs-Exception ausgelöst, wenn eine Datei in mehr als einem foreach()
        /// geöffnet wird. Die Verknüpfung geht für das zuerst genutzte foreach verloren)
        /// Damit dabei nicht versehentlich erneut auf die Datenbank zugegriffen wird,
        /// werden die Dateien zwischendurch auf das IO geschrieben.
        /// </summary>
        /// <returns>
        /// true, wenn Extrahierung erfolgreich / false, wenn Fehler
        /// </returns>
        bool ExtractPackageDatabase(System.IO.Stream stream, IExtractPackageDatabase extractModel, ILogging logging);

        /// <summary>
        /// Adds the package, settings and icon information that older installations did not store.
        /// </summary>
        void UpdateInstallationsinformationenFuerAeltereInstallationen(List<Package> packages, List<PackageEinstellungen> einstellungen, List<Icon> icons, ILogging logging);

        /// <summary>
        /// filesInDb is the file list already read from LiteDB. Passing it in avoids a second
        /// enumeration over the database while the first is still open.
        /// </summary>
        bool ExtractFile(List<LiteDB.LiteFileInfo<string>> filesInDb, IExtractFile model, ILogging logging);

        bool DeletePackageDatabase(IExtractPackageDatabase extractModel, ILogging logging);

        void CleanInstallation(System.Action<string> log);

        /// <summary>
        /// Saves quellPfad into the backup database before it is overwritten; filetype selects the
        /// backup category.
        /// </summary>
        bool BackupFile(ComparablePath installationsverzeichnis, ComparablePath quellPfad, Models.Archive.SetupFileDatabase.BackupFileType filetype, Action<string> log);

        List<ComparablePath> GetBackUpPaths();

        List<Models.Archive.SetupFileDatabase.BackupFileModel> GetBackUps(Models.Archive.SetupFileDatabase.BackupFileType type);

        /// <summary>
        /// Writes the backed-up file back to its original location.
        /// </summary>
        void ExtractBackup(Models.Archive.SetupFileDatabase.BackupFileModel backupModel, Action<string> log);

        void DeleteBackupDatabase();

        void ExtractUninstaller(System.IO.Stream databaseStream, ComparablePath zielPfad, ILogging logging);

        /// <summary>
        /// Stores everything needed later for updates and uninstall of this installation.
        /// </summary>
        void SaveInstallationsinformationen(Installationsinformationen informationen, List<Icon> icons, List<Package> packages, List<PackageEinstellungen> packageEinstellungen, ILogging logging);

        /// <summary>
        /// Removes the stored data of the instance with this number.
        /// </summary>
        void RemoveInstallationsinformationen(string instanznummer, ILogging logging);

        List<Package> LoadSetupinformationenPackages(string instanznummer, ILogging logging);

        List<Icon> LoadSetupinformationenIcons(ILogging logging);

        void UpdateInstallationsinformationen(Installationsinformationen informationen, List<Icon> icons, ILogging logging);

        Installationsinformationen LoadSetupinformationen(string instanznummer, ILogging logging);

        void SaveInstallation(Installationsinformationen informationen, ILogging logging);

        List<PackageEinstellungen> LoadSetupinformationenPackageEinstellungen(ILogging logging);

        /// <summary>
        /// lädt die Packageinformationen zu einer Installation
        /// </summary>
        /// <param name="instanznummer"></param>
        /// <param name="logging"></param>
        /// <returns></returns>
        List<PackageEinstellungen> LoadSetupinformationenPackageEinstellungen(string instanznummer, ILogging logging);

        /// <summary>
        /// Whether any installation information is stored at all.
        /// </summary>
        bool InstallationenVorhanden();
    }
}
