/*
 * Builder side of IFileDatabase: it holds the paths of a package database and a payload database,
 * adds product files, payloads and the uninstaller to them, and compresses a package database,
 * recording the figures in CompressFileStats. Progress and log output are passed in as plain
 * string callbacks, not as an ILogging.
 */
using IxveNor.Setup.Share.Enum.Builder;
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Setup;
using System.Collections.Generic;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    public interface IBuilderFileDatabase : IFileDatabase
    {
        ComparablePath PackageFileDatabasePath { get; set; }
        ComparablePath PayloadFileDatabasePath { get; set; }

        void SetSetupFileDatabase(ComparablePath databasePath);

        /// <summary>
        /// When mode is omitted it defaults to FileMergeMode.All.
        /// </summary>
        void AddFilesToProductTable(ArchiveInfo info, List<Dateisammlung.Datei> dateien, Dictionary<string, List<ProductFile>> erzeugtePackages, FileMergeMode mode = FileMergeMode.All);

        bool AddPayloadToDatabase(FilePayload model, ComparablePath quellPfad);

        void CreatePackageStatistics(System.Action<string> logAction);

        List<FilePayload> GetPayloadsInDatabase();

        void RemovePayloadFromDatabase(FilePayload payload, System.Action<string> action);

        void CompressFile(ComparablePath packageDatabase);
        CompressFileStats CompressFileStats { get; set; }

        bool PackageBereitsVorhanden(ComparablePath dbPfad, Models.Setup.PackageEinstellungen package);
        /// <summary>
        /// Takes the package database as a plain string, unlike the ComparablePath parameters of
        /// the neighbouring members.
        /// </summary>
        void LoadCompressFileStats(string packageDatabaseItem);
        bool IsDatabaseCompressed(ComparablePath packageDatenbankPfad);

        void AddUninstallerToDatabase(ComparablePath resultPfad);

        void InsertUninstaller(ComparablePath setupInfosPfad);

        bool FileToFileIdentifierExists(string fileIdentifier);
    }
}
