/*
 * Keeps uninstall records in a LiteDB file under the local application data folder: installation
 * entries keyed by instance number, package settings keyed by identifier, icons keyed by name, and
 * one last setup configuration under the fixed id 1. Each public method opens its own LiteDatabase
 * from the connection string that LiteDbManager builds for DatabasePath, does one job and disposes
 * it, so no connection is shared between calls. Writing methods first call
 * CopyOldDatabaseIfNeeded, which moves the legacy-named file into place when the current file is
 * absent, while GetInstallations merges a remaining legacy file into the current one. Failures are
 * logged and turned into false, an empty list or null instead of being thrown.
 */
using LiteDB;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Translation.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Manager.Uninstall
{
    public class UninstallationLiteDbManager : IUninstallationLiteDbManager
    {
        #region Constructors

        public UninstallationLiteDbManager(ILogger logger, Interfaces.Manager.IFileSystemManager fileSystemManager, Interfaces.Manager.ILiteDbManager liteDbManager)
        {
            Logger = logger;
            FileSystemManager = fileSystemManager;
            LiteDbManager = liteDbManager;
            // Both paths lie in the same folder, so creating the legacy folder in
            // CopyOldDatabaseIfNeeded also creates the folder for DatabasePath, and
            // DeleteAllLiteDbBackUps scans that one folder for the backups of either file.
            LegacyDatabasePath = this.FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.LocalApplicationData)
                .Combine(Branding.CompanyName + "_Uninstaller", "IxveNorSetupDatabase.db");
            DatabasePath = this.FileSystemManager.GetSpecialFolderPath(Environment.SpecialFolder.LocalApplicationData)
                .Combine(Branding.CompanyName + "_Uninstaller", Branding.CompanyName + "InstallationDatabase.db");
        }

        #endregion Constructors

        #region Properties

        private ILogger Logger { get; set; }
        private Interfaces.Manager.IFileSystemManager FileSystemManager { get; set; }
        private Interfaces.Manager.ILiteDbManager LiteDbManager { get; set; }
        private IComparablePath DatabasePath { get; }
        private IComparablePath LegacyDatabasePath { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Removes the installation record whose id equals identifier and returns what LiteDB's
        /// Delete reports, false when no document had that id. Also returns false when the
        /// collection was never created or when any step throws.
        /// </summary>
        public async Task<bool> DeleteInstallation(string identifier)
        {
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);

                Logger.LogDebug("Entferne Deinstallationsinformationen für ID '{identifier}' ind '{filename}'", identifier, connectionString.Filename);
                // Migration runs before the database is opened. Opening DatabasePath first would
                // create the file, and because CopyOldDatabaseIfNeeded does nothing once
                // DatabasePath exists, a legacy file would no longer be moved into place here.
                await CopyOldDatabaseIfNeeded();

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    // A missing collection means no installation was ever recorded, so there is
                    // nothing to delete.
                    if (!database.GetCollectionNames().Contains("Installationsinformationen"))
                    {
                        return false;
                    }
                    ILiteCollection<InstallationInformation> collection = database.GetCollection<InstallationInformation>("Installationsinformationen");
                    return collection.Delete(identifier);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim Entfernen der Deinstallationsinformationen");
            }

            // Reached only after an exception has been logged by the catch block.
            await Task.Yield();
            return false;
        }

        /// <summary>
        /// Stores the record with its InstanceNumber as the explicit id. Insert does not overwrite:
        /// an existing record with the same id makes LiteDB throw a duplicate key error, which the
        /// catch turns into false. DeleteInstallation has to run first to replace a record.
        /// </summary>
        public async Task<bool> InsertInstallation(InstallationInformation informations)
        {
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);
                Logger.LogDebug("Sichere Deinstallationsinformationen für {param}", informations);

                await CopyOldDatabaseIfNeeded();

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    ILiteCollection<InstallationInformation> collection = database.GetCollection<InstallationInformation>("Installationsinformationen");
                    collection.Insert(informations.InstanceNumber, informations);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim Einfügen der Deinstallationsinformationen");
            }

            await Task.Yield();
            return false;
        }

        /// <summary>
        /// Returns every installation record. When a legacy file still exists, it is merged into
        /// the current database first and then removed, so the merge normally happens on one call
        /// only.
        /// </summary>
        public async Task<IEnumerable<InstallationInformation>> GetInstallations()
        {
            if (FileSystemManager.FileExists(LegacyDatabasePath))
            {
                try
                {
                    Logger.LogDebug("Versuche Deinstallationsinformationen zwischen V4 und V5 zu synchronisieren");

                    // The merge reads from a temporary copy in the same folder and leaves the
                    // legacy file itself untouched. If anything in the merge throws, the deletions
                    // below are skipped, the legacy file stays, and the next call tries the merge
                    // again.
                    var copyOldDbPath = LegacyDatabasePath.GetDirectoryName().Combine("TempDbCopy.db");
                    await FileSystemManager.CopyFile(LegacyDatabasePath, copyOldDbPath);


                    using (LiteDatabase copyOldDbEngine = new LiteDatabase(LiteDbManager.GetConnectionString(copyOldDbPath)))
                    {
                        var copyOldDbCollection = copyOldDbEngine.GetCollection<InstallationInformation>("Installationsinformationen");
                        // The package settings are read and written as raw BsonDocuments, so they
                        // move across as stored, without mapping through
                        // InstallationsPackagesSettings.
                        var copyOldDbPackagesCollection = copyOldDbEngine.GetCollection("InstallationsPackagesEinstellungen");
                        // Without a name, LiteDB names the collection after the type, here "Icon",
                        // which is also the name GetIcons checks for.
                        var copyOldDbIconsCollection = copyOldDbEngine.GetCollection<Icon>();

                        // Both files are open at the same time. If DatabasePath does not exist
                        // yet, LiteDB creates it, and all legacy records are then inserted.
                        using (LiteDatabase newDbEngine = new LiteDatabase(LiteDbManager.GetConnectionString(DatabasePath)))
                        {
                            var newDbCollection = newDbEngine.GetCollection<InstallationInformation>("Installationsinformationen");
                            var newDbPackagesCollection = newDbEngine.GetCollection("InstallationsPackagesEinstellungen");
                            var newDbIconsCollection = newDbEngine.GetCollection<Icon>();

                            var enumerable = copyOldDbCollection.FindAll();

                            foreach (var entry in enumerable)
                            {
                                // Both lookups use the legacy instance number, so a record and its
                                // package settings are handled together.
                                var equalFoundedInNewDb = newDbCollection.FindById(entry.InstanceNumber);
                                var packages = copyOldDbPackagesCollection.FindById(entry.InstanceNumber);

                                Logger.LogDebug("Synchronisiere {param}", entry);
                                // Schreibe Aus der OldDb in die newDb wenn kein Key vorhanden ist
                                if (equalFoundedInNewDb == null)
                                {
                                    newDbCollection.Insert(entry.InstanceNumber, entry);
                                    if (packages != null)
                                    {
                                        newDbPackagesCollection.Insert(entry.InstanceNumber, packages);
                                    }
                                    continue;
                                }

                                // Key wurde in der alten DB gefunden date der aktueller Eintrag neuer ist
                                if (entry.Installationdate >= equalFoundedInNewDb.Installationdate)
                                {
                                    // Delete followed by Insert acts as a replace, because Insert
                                    // throws on an existing id. Because of the >= comparison, an
                                    // equal date also lets the legacy record win. When the current
                                    // record is newer, it and its package settings stay unchanged.
                                    newDbCollection.Delete(entry.InstanceNumber);
                                    newDbCollection.Insert(entry.InstanceNumber, entry);
                                    if (packages != null)
                                    {
                                        // Package settings are replaced only when the legacy
                                        // database has some; otherwise the current settings remain
                                        // next to the replaced record.
                                        newDbPackagesCollection.Delete(entry.InstanceNumber);
                                        newDbPackagesCollection.Insert(entry.InstanceNumber, packages);
                                    }
                                }
                            }

                            // Icons syncronisieren
                            var iconEnumarable = copyOldDbIconsCollection.FindAll();
                            foreach (var iconEntry in iconEnumarable)
                            {
                                // Icons are matched by name and only added when missing, so an
                                // icon already in the current database is never overwritten by a
                                // legacy one.
                                var iconQuery = newDbIconsCollection.FindById(iconEntry.Name);
                                // der Icon Eintrag ist nicht vorhanden
                                if (iconQuery == null)
                                {
                                    newDbIconsCollection.Insert(iconEntry.Name, iconEntry);
                                }
                            }
                        }
                    }

                    // danach die Datenbank löschen
                    await FileSystemManager.DeleteFile(copyOldDbPath);
                    // Deleting the legacy file keeps later calls from merging again; they go
                    // straight to loading.
                    await FileSystemManager.DeleteFile(LegacyDatabasePath);
                    await DeleteAllLiteDbBackUps();
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Fehler beim Synchronisieren der Deinstallationsinformationen");
                }
            }

            // The list is created outside the try, so after a read error the catch path returns
            // whatever was collected before it. That can be an empty or partial list.
            List<InstallationInformation> informations = new List<InstallationInformation>();
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);

                Logger.LogDebug("Lade Deinstallationsinformationen aller Installationen");
                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    ILiteCollection<InstallationInformation> collection = database.GetCollection<InstallationInformation>("Installationsinformationen");
                    foreach (var entry in collection.FindAll())
                    {
                        informations.Add(entry);
                        Logger.LogDebug("Gefundene Informationen für eine Deinstallation {param}", entry);
                    }
                    return informations;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim Laden der Deinstallationsinformationen");
            }
            return informations;
        }

        /// <summary>
        /// Deletes each .db file in the database folder or any subfolder whose entry contains
        /// "-backup". It always returns true; a failing delete throws into the caller's catch
        /// block.
        /// </summary>
        private async Task<bool> DeleteAllLiteDbBackUps()
        {
            var deleteBackups = this.FileSystemManager.GetFilesInDirectory(this.DatabasePath.GetDirectoryName(), "*.db", SearchOption.AllDirectories)
                                                        .Where(x => x.Contains("-backup"));
            foreach (var d in deleteBackups)
            {
                await this.FileSystemManager.DeleteFile(d);
            }
            return true;
        }

        /// <summary>
        /// Adds each icon under its Name as id, replacing any stored icon with that name. No
        /// transaction spans the loop, so icons written before a failure stay in the database.
        /// </summary>
        public async Task<bool> AddOrUpdateIcons(IEnumerable<Icon> icons)
        {
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);
                Logger.LogDebug("Sichere Icons in ConnectionString " + connectionString.Filename);

                await CopyOldDatabaseIfNeeded();

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    ILiteCollection<Icon> collection = database.GetCollection<Icon>();
                    foreach (var icon in icons)
                    {
                        // Duplicate key verhindern
                        collection.Delete(icon.Name);
                        collection.Insert(icon.Name, icon);
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim Sichern der Icons in der Deinstallationsdatenbank");
            }

            await Task.Yield();
            return false;
        }

        /// <summary>
        /// Returns all stored icons, or an empty list when the "Icon" collection does not exist or
        /// reading fails. This method does not call CopyOldDatabaseIfNeeded.
        /// </summary>
        public List<Icon> GetIcons()
        {
            List<Icon> informations = new List<Icon>();
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);
                Logger.LogDebug("Lade Icons aus '{file}'", connectionString.Filename);

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    // The literal must match the collection name that GetCollection<Icon>()
                    // derives from the type name.
                    if (!database.GetCollectionNames().Contains("Icon"))
                    {
                        Logger.LogWarning("Es wurden keine Icons gefunden");
                        return informations;
                    }
                    ILiteCollection<Icon> collection = database.GetCollection<Icon>();
                    foreach (var icon in collection.FindAll())
                    {
                        informations.Add(icon);
                    }
                    return informations;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim Laden der Icons aus der Deinstallationsdatenbank");
            }
            return informations;
        }

        /// <summary>
        /// Deletes the package settings stored under identifier and returns whether a document was
        /// removed. Returns false when the collection does not exist yet or on error.
        /// </summary>
        public async Task<bool> DeleteInstallationPackageSettings(string identifier)
        {
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);
                Logger.LogDebug("Entferne Produkteinstellungen für ID '{identifier}' aus '{file}'", identifier, connectionString.Filename);

                await CopyOldDatabaseIfNeeded();

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    if (!database.GetCollectionNames().Contains("InstallationsPackagesEinstellungen"))
                    {
                        Logger.LogWarning("Es wurden keinerlei Produkteinstellungen gefunden");
                        return false;
                    }
                    ILiteCollection<InstallationsPackagesSettings> collection = database.GetCollection<InstallationsPackagesSettings>("InstallationsPackagesEinstellungen");
                    return collection.Delete(identifier);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim Entfernen der Produkteinstellungen aus der Deinstallationsdatenbank");
            }

            await Task.Yield();
            return false;
        }

        /// <summary>
        /// Wraps the packages in one InstallationsPackagesSettings document whose id is identifier.
        /// If an entry for that identifier already exists, Insert throws and the method returns
        /// false, so DeleteInstallationPackageSettings must run first to replace settings. A null
        /// packages argument also ends in the catch.
        /// </summary>
        public async Task<bool> InsertPackageSettings(string identifier, IEnumerable<PackageSettings> packages)
        {
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);
                Logger.LogDebug("Füge Produkteinstellungen für ID '{identifier}' nach '{filename}' hinzu", identifier, connectionString.Filename);

                await CopyOldDatabaseIfNeeded();

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    ILiteCollection<InstallationsPackagesSettings> collection = database.GetCollection<InstallationsPackagesSettings>("InstallationsPackagesEinstellungen");
                    collection.Insert(identifier, new InstallationsPackagesSettings()
                    {
                        Identifier = identifier,
                        Packages = packages.ToList()
                    });
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim hinzufügen der Produkteinstellungen in die Deinstallationsdatenbank");
            }

            await Task.Yield();
            return false;
        }

        /// <summary>
        /// Loads the installation record for instanceNumber, drops every package whose Id appears
        /// in removedPackageIdentifiers, and writes the record back. Example: packages A, B and C
        /// with removed identifiers B and D leave A and C; D matches nothing and is ignored.
        /// Returns false when no record has this instance number.
        /// </summary>
        public async Task<bool> RemoveFromInstalledPackages(string instanceNumber, IEnumerable<string> removedPackageIdentifiers)
        {
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);
                Logger.LogDebug("Entferne Deinstallationsinformationen in der Instanz '{instanceNumber}' für die Packages '{names}' in '{file}'", instanceNumber, string.Join(",", removedPackageIdentifiers), connectionString.Filename);

                await CopyOldDatabaseIfNeeded();

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    ILiteCollection<InstallationInformation> installedPackageIntallationInfos = database.GetCollection<InstallationInformation>("Installationsinformationen");
                    var entity = installedPackageIntallationInfos.FindById(instanceNumber);
                    if (entity == null)
                    {
                        return false;
                    }

                    entity.Packages.RemoveAll(x => removedPackageIdentifiers.Contains(x.Id));

                    // Only the installation record changes; settings in the package settings
                    // collection stay as they are. Delete comes before Insert because Insert does
                    // not replace an existing id.
                    installedPackageIntallationInfos.Delete(instanceNumber);
                    installedPackageIntallationInfos.Insert(instanceNumber, entity);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim entfernen der Produkteinstellungen der Instanz '{instanceNumber}' in die Deinstallationsdatenbank", instanceNumber);
            }

            await Task.Yield();
            return false;
        }

        /// <summary>
        /// Returns the package list stored for identifier in the package settings collection. It
        /// returns null when no entry matches, and an empty list only when an exception was caught.
        /// </summary>
        public IEnumerable<PackageSettings> GetInstallationInformations(string identifier)
        {
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);
                Logger.LogDebug("Lade Deinstallationsinformationen für ID '{identifier}' aus '{file}'", identifier, connectionString.Filename);

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    ILiteCollection<InstallationsPackagesSettings> collection = database.GetCollection<InstallationsPackagesSettings>("InstallationsPackagesEinstellungen");
                    // Identifier is the BsonId of the document, so this matches at most one entry.
                    var search = collection.FindOne(x => x.Identifier == identifier);
                    return search?.Packages;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim Laden der Deinstallationsinformationen");
            }
            return new List<PackageSettings>();
        }

        /// <summary>
        /// Keeps a single document under the fixed id 1 in "LastInstallation". Delete followed by
        /// Insert replaces any earlier configuration, so this method never adds a second entry.
        /// </summary>
        public async Task<bool> InsertLastInstallationConfig(SetupBase setupConfig)
        {
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);
                Logger.LogDebug("Setze Konfiguration der letzten Installation in '{file}'", connectionString.Filename);

                await CopyOldDatabaseIfNeeded();

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    ILiteCollection<SetupBase> collection = database.GetCollection<SetupBase>("LastInstallation");
                    collection.Delete(1);
                    collection.Insert(1, setupConfig);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim setzen der letzten Setupkonfiguration");
            }

            await Task.Yield();
            return false;
        }

        /// <summary>
        /// Reads the document with id 1 from "LastInstallation" as InstallerSetup. Returns null
        /// when nothing has been stored yet or when reading fails. This method does not call
        /// CopyOldDatabaseIfNeeded.
        /// </summary>
        public InstallerSetup GetLastInstallationConfig()
        {
            try
            {
                ConnectionString connectionString = LiteDbManager.GetConnectionString(DatabasePath);
                Logger.LogDebug("Lade Konfiguration der letzten Installation aus '{file}'", connectionString.Filename);

                using (LiteDatabase database = new LiteDatabase(connectionString))
                {
                    ILiteCollection<InstallerSetup> collection = database.GetCollection<InstallerSetup>("LastInstallation");
                    var installerSetup = collection.FindById(1);
                    return installerSetup;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim laden der letzten Setupkonfiguration");
            }

            return null;
        }

        #endregion Methods

        #region V4 to V5 Migration

        /// <summary>
        /// Document shape of the "InstallationsPackagesEinstellungen" collection. BsonId maps
        /// Identifier to LiteDB's _id, so the collection holds one entry per identifier.
        /// </summary>
        private sealed class InstallationsPackagesSettings
        {
            [BsonId]
            public string Identifier { get; set; }

            public List<PackageSettings> Packages { get; set; }
        }

        /// <summary>
        /// Moves the legacy file to DatabasePath only when the legacy file exists and DatabasePath
        /// does not. If the folder is missing, it creates the folder and stops. If DatabasePath
        /// already exists, the legacy file is left for GetInstallations to merge. It always returns
        /// true, and copy errors are only logged, so callers go on to open DatabasePath in every
        /// case.
        /// </summary>
        private async Task<bool> CopyOldDatabaseIfNeeded()
        {
            // With no folder there can be no legacy file. Creating the folder lets the caller's
            // LiteDatabase create its file in it.
            if (!this.FileSystemManager.DirectoryExists(this.LegacyDatabasePath.GetDirectoryName()))
            {
                await FileSystemManager.DirectoryCreateAsync(LegacyDatabasePath.GetDirectoryName());
                return true;
            }

            if (!FileSystemManager.FileExists(LegacyDatabasePath))
            {
                return true;
            }

            if (FileSystemManager.FileExists(DatabasePath))
            {
                return true;
            }
            try
            {
                await FileSystemManager.CopyFile(LegacyDatabasePath, DatabasePath);
                // The legacy file is deleted only after the copy succeeded. If the copy throws,
                // the legacy file remains.
                await FileSystemManager.DeleteFile(LegacyDatabasePath);
                await DeleteAllLiteDbBackUps();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Fehler beim kopieren einer V4 Deinstallationsdatenbank");
            }

            return true;
        }

        #endregion V4 to V5 Migration
    }
}
