/*
 * Reads setup data out of LiteDB database files and writes stored files to disk. Each public
 * method asks ILiteDbManager for a connection string by database name, opens that database only
 * for the duration of the call, and reads either a document collection or the LiteDB file storage.
 * The three read methods catch and log every exception and return null or an empty list, while
 * ExtractFile lets exceptions reach its caller. IFileSystemManager is used only by ExtractFile, to
 * create the target folder and confirm that the written file exists.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Database;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Manager.Installation
{
    public class InstallationLiteDbManager : IInstallationLiteDbManager
    {
        private ILiteDbManager LiteDbManager { get; }

        private IFileSystemManager FileSystemManager { get; }

        private ILogger Logger { get; }

        public InstallationLiteDbManager(ILogger logger, ILiteDbManager liteDbManager, IFileSystemManager fileSystemManager)
        {
            this.LiteDbManager = liteDbManager;
            this.Logger = logger;
            this.FileSystemManager = fileSystemManager;
        }

        public InstallerSetup? GetSetupConfiguration()
        {
            try
            {
                ConnectionString connectionString = this.LiteDbManager.GetDatabaseConnectionString("SetupInformationen");
                this.Logger.LogDebug("Lade die Setup Konfigruation aus '{connectionString}'", connectionString.Filename);
                using LiteDatabase liteDatabase = new LiteDatabase(connectionString);

                // Takes the first stored InstallerSetup document and gives null when the
                // collection is empty.
                InstallerSetup? installerSetup = liteDatabase.GetCollection<InstallerSetup>().FindAll().FirstOrDefault();
                if (installerSetup is null)
                    return null;

                return installerSetup;

            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Laden der Setupkonfiguration");
            }
            return null;
        }

        public List<Icon> GetIcons(string kuerzel)
        {
            // The list is created outside the try block, so icons already read before an exception
            // are still returned.
            List<Icon> Icons = new();
            try
            {
                ConnectionString connectionString = this.LiteDbManager.GetDatabaseConnectionString($"Icons_{kuerzel}");
                this.Logger.LogDebug("Lade die Icons aus '{connectionString}'", connectionString.Filename);
                using LiteDatabase liteDatabase = new LiteDatabase(connectionString);

                foreach (var inforamtion in liteDatabase.FileStorage.FindAll())
                {
                    byte[] icon;
                    using (Stream fileStream = inforamtion.OpenRead())
                    {
                        icon = fileStream.ToByteArray();
                    }
                    // Each icon keeps its stored file name and its content as Base64, where every
                    // 3 bytes become 4 characters (a 6 byte image gives an 8 character string).
                    Icons.Add(new(inforamtion.Filename, Convert.ToBase64String(icon)));
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Laden der Icons");
            }
            return Icons;
        }

        public List<SlideShowElement> GetSlideShowElements(CultureInfo cultureInfo, string kuerzel)
        {
            try
            {
                ConnectionString connectionString = this.LiteDbManager.GetDatabaseConnectionString($"Installationsverlauf_{kuerzel}");
                this.Logger.LogDebug("Lade die Bilder für den Installationsverlauf aus '{connectionString}'", connectionString.Filename);

                using LiteDatabase liteDatabase = new LiteDatabase(connectionString);

                ILiteCollection<SlideShowElementsByCulture> collection = liteDatabase.GetCollection<SlideShowElementsByCulture>("InstallationsverlaufsDefinition");

                // Looks for an exact match on the culture name first, such as "fr-FR". Otherwise
                // it takes the first entry whose identifier starts with "de". When neither exists,
                // execution falls through to the empty list at the end.
                if (collection.Find(x => x.CultureIdentifier == cultureInfo.Name).FirstOrDefault() is SlideShowElementsByCulture slideShowElementsByCulture)
                    return slideShowElementsByCulture.Bilder;
                else if (collection.Find(x => x.CultureIdentifier.StartsWith("de")).FirstOrDefault() is SlideShowElementsByCulture slideShowElementsByCulture2)
                    return slideShowElementsByCulture2.Bilder;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Laden der Icons");
            }
            return new List<SlideShowElement>();
        }

        public async Task<FileExtractionResult> ExtractFile(IComparablePath databasePath, IComparablePath fileTargetPath, string fileIdentifier)
        {
            // Unlike the other methods there is no try/catch here, so a failure to open or read
            // the database reaches the caller.
            ConnectionString connectionString = this.LiteDbManager.GetDatabaseConnectionString($"{databasePath.PathWithoutExtension}");
            using LiteDatabase fileStorageDatabase = new LiteDatabase(connectionString);
            ILiteStorage<string> fileStorage = fileStorageDatabase.FileStorage;
            // FindById gives null when no stored file has this identifier, which is reported as
            // NotFound before anything is written.
            LiteFileInfo<string>? liteFileInfo = fileStorage.FindById(fileIdentifier);
            if (liteFileInfo is null)
                return FileExtractionResult.NotFound;

            // The target's parent folder must exist before SaveAs. A path without a directory part
            // yields null here, which becomes an empty path.
            ComparablePath comparablePath = new(Path.GetDirectoryName(fileTargetPath.Path) ?? "");
            if (!this.FileSystemManager.EnsurePathExists(comparablePath))
                return FileExtractionResult.TargetPathNotFound;

            if (File.Exists(fileTargetPath.Path))
                File.Delete(fileTargetPath.Path);

            // The file is written with overwrite enabled, after any existing file at the target
            // has already been deleted.
            liteFileInfo.SaveAs(fileTargetPath.Path, true);
            bool res;
            // If the file is not seen right after saving, this keeps awaiting FileExistsAsync and
            // continues only once it reports true. No counter or timeout limits the loop.
            if (!this.FileSystemManager.FileExists(fileTargetPath))
            {
                res = false;
                while (!res)
                {
                    res = await this.FileSystemManager.FileExistsAsync(fileTargetPath);
                }
            }

            return FileExtractionResult.ExtractionSuccessful;
        }
    }
}
