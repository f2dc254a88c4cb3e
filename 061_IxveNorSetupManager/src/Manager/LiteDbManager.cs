/*
 * Packs files and key/value pairs into LiteDB database files, reads them back, and adds single
 * documents or typed records to collections. Database paths are built from the executing directory
 * that RuntimeInformations reports, and FileSystemManager creates directories, deletes old
 * databases and changes file attributes. Files go into LiteDB file storage under a fresh GUID id,
 * with a "Directory" metadata entry that ExtractFilesFromDatabase and GetFileMetadataValue use to
 * rebuild or match the original location. Most methods open and dispose their own LiteDatabase per
 * call, log failures and return false, null or an empty result instead of throwing.
 */
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using LiteDB;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

namespace IxveNor.Setup.Manager.Manager
{
    public class LiteDbManager : ILiteDbManager
    {
        /// <summary>
        /// Source of the executing directory that GetDatabaseConnectionString and the name-based
        /// overloads use as the root of database paths.
        /// </summary>
        private IRuntimeInformations RuntimeInformations { get; }
        /// <summary>
        /// Used for directory creation, deleting an old database before it is rewritten, existence
        /// checks and read-only attribute changes.
        /// </summary>
        private IFileSystemManager FileSystemManager { get; }
        /// <summary>
        /// Receives every caught exception; all public methods report failures here instead of
        /// letting them reach the caller.
        /// </summary>
        private ILogger Logger { get; }

        public LiteDbManager(ILogger logger, IRuntimeInformations runtimeInformations, IFileSystemManager fileSystemManager )
        {
            Logger = logger;
            RuntimeInformations = runtimeInformations;
            FileSystemManager = fileSystemManager;
        }

        /// <summary>
        /// Builds "&lt;executing dir&gt;/Data/&lt;database&gt;.db", so database "Setup" maps to
        /// Data/Setup.db, and wraps it in a connection string that allows upgrades.
        /// </summary>
        public ConnectionString GetDatabaseConnectionString(string database)
        {
            string path = System.IO.Path.Combine(RuntimeInformations.GetExecutingDirectory().ToString(), "Data", $"{database}.db");
            return GetConnectionString(new ComparablePath(path));
        }

        public ConnectionString GetConnectionString(IComparablePath databasePath)
        {
            // Upgrade=true appears only in connection strings built here; the other methods build
            // their own connection strings without it.
            return new ConnectionString($"Filename={databasePath}; Upgrade=true;");
        }

        /// <summary>
        /// Replaces the database file with a new one that holds every given file except those
        /// ending in ".slog", and returns true once the loop finishes, even if single uploads
        /// failed.
        /// </summary>
        public async Task<bool> SaveFilesToDatabase(string databaseName, IEnumerable<IComparablePath> files, string subDirectory = null)
        {
            // With subDirectory "Backup" and databaseName "Prod", this gives <executing
            // dir>/Backup/Prod.db.
            var databasePath = RuntimeInformations.GetExecutingDirectory().Combine(subDirectory, databaseName + ".db");
            await FileSystemManager.DirectoryCreateAsync(databasePath.GetDirectoryName());
            // Nothing is written unless FileSystemManager.DeleteFile returns true; otherwise the
            // method falls through and returns false.
            if (await FileSystemManager.DeleteFile(databasePath))
            {
                var connectionString = new ConnectionString($"Filename={databasePath}");
                try
                {
                    var currentCommitNo = 0;
                    using (var db = new LiteDatabase(connectionString))
                    {
                        // If no file is left after filtering, Dequeue throws, the outer catch logs
                        // it, and the method returns false.
                        var queue = new Queue<IComparablePath>(files.Where(x => !x.EndsWith(".slog")));
                        var file = queue.Dequeue();
                        while (file is not null)
                        {
                            try
                            {
                                // The counter goes up before the check, so Commit runs at the
                                // start of iterations 10, 20, 30 and so on, before that file is
                                // uploaded.
                                currentCommitNo++;
                                if (currentCommitNo % 10 == 0)
                                {
                                    db.Commit();
                                }
                                // A new GUID per file keeps ids unique even when two files share a
                                // name.
                                var uniqueId = Guid.NewGuid().ToString();
                                db.FileStorage.Upload(uniqueId, file.NormalizedPath);
                                // Stores the source directory so that extraction can write the
                                // file back to the same folder.
                                db.FileStorage.SetMetadata(uniqueId, new BsonDocument { { "Directory", file.GetDirectoryName().NormalizedPath } });
                            }
                            catch (Exception ex)
                            {
                                // A failing file is only logged; the loop moves on to the next
                                // one.
                                Logger.LogError(ex, "Fehler beim Speichern der Datei '{file}' in der Datenbank '{databasePath}'", file, databasePath);
                            }
                            // A null file ends the loop once the queue is empty.
                            file = queue.Count > 0 ? queue.Dequeue() : null;
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Fehler beim Speichern von Dateien in der Datenbank '{databasePath}'", databasePath);
                }
            }
            return false;
        }

        /// <summary>
        /// Writes every file stored in the database back to the directory recorded in its
        /// "Directory" metadata, overwriting existing files, and returns true unless opening or
        /// listing the database throws.
        /// </summary>
        public async Task<bool> ExtractFilesFromDatabase(IComparablePath productBackup)
        {
            try
            {
                using (var db = new LiteDatabase(productBackup.NormalizedPath))
                {
                    var attachments = db.FileStorage.FindAll();
                    foreach (var file in attachments)
                {
                    Logger.LogDebug("Entpacke Datei '{file}' aus Datenbank '{path}'", file.Filename, productBackup.NormalizedPath);
                    try
                    {
                        // The target is the stored directory plus the stored filename, so an entry
                        // saved from C:\App\cfg.xml is restored to C:\App\cfg.xml.
                        var targetPath = new ComparablePath(file.Metadata["Directory"]?.AsString).Combine(file.Filename);
                        if (!FileSystemManager.DirectoryExists(targetPath.GetDirectoryName()))
                        {
                            await FileSystemManager.DirectoryCreateAsync(targetPath.GetDirectoryName());
                        }
                        // The read-only flag is cleared so that SaveAs can overwrite the file, and
                        // its earlier state is remembered.
                        var wasReadOnly = RemoveIsReadOnly(targetPath);
                        try
                        {
                            // The second argument allows an existing file to be overwritten.
                            file.SaveAs(targetPath.NormalizedPath, true);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex, "Fehler beim Entpacken der Datei '{file}' aus der Datenbank '{path}'", file.Filename, productBackup.NormalizedPath);
                        }
                        // This runs even when SaveAs failed, because the inner catch swallows the
                        // error, so a file that was read-only keeps that attribute.
                        SetIsReadOnly(wasReadOnly, targetPath);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Fehler beim Entpacken der Datei '{file}' aus der Datenbank '{path}'", file.Filename, productBackup.NormalizedPath);
                    }
                }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Entpacken von Dateien in der Datenbank '{productBackup}'", productBackup);
            }
            return false;
        }


        /// <summary>
        /// Adds in-memory content as a file to a database the caller has already opened. This
        /// overload does not dispose db, so the caller keeps ownership of it.
        /// </summary>
        public async Task<bool> SaveFileToDatabase(LiteDatabase db, IComparablePath databasePath, IComparablePath filePath, byte[] content, params KeyValuePair<string, string>[] metaData)
        {
            var uniqueId = Guid.NewGuid().ToString();
            try
            {
                using (var stream = new MemoryStream(content))
                {
                    // Only the file name part of filePath is stored as the filename, and the
                    // directory goes into the metadata.
                    db.FileStorage.Upload(uniqueId, System.IO.Path.GetFileName(filePath.NormalizedPath), stream);
                    var metaDataDoc = new BsonDocument { { "Directory", filePath.GetDirectoryName().NormalizedPath } };
                    foreach (var meta in metaData)
                    {
                        // BsonDocument.Add throws on a key that is already present, so a metaData
                        // entry named "Directory" ends in the catch and the method returns false.
                        metaDataDoc.Add(meta.Key, meta.Value);
                    }
                    db.FileStorage.SetMetadata(uniqueId, metaDataDoc);
                }
                await Task.Yield();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Speichern der Datei '{filePath}' in der Datenbank '{databasePath}'", filePath, databasePath);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends one file from disk to the database at databasePath, creating it if it is
        /// missing. Only failures that escape the using block are retried, up to five attempts with
        /// no delay between them.
        /// </summary>
        public async Task<bool> SaveFileToDatabase(IComparablePath databasePath, IComparablePath filePath, params KeyValuePair<string, string>[] metaData)
        {
            await FileSystemManager.DirectoryCreateAsync(databasePath.GetDirectoryName());
            var connectionString = new ConnectionString($"Filename={databasePath}");
            // The counter only goes up in the outer catch, so with repeated errors there, attempts
            // 1 to 4 are silent and only the fifth is logged.
            int currentTry = 0;
            while (currentTry < 5)
            {
                var uniqueId = Guid.NewGuid().ToString();
                try
                {
                    using (var db = new LiteDatabase(connectionString))
                    {
                        try
                        {
                            db.FileStorage.Upload(uniqueId, filePath.NormalizedPath);
                            var metaDataDoc = new BsonDocument { { "Directory", filePath.GetDirectoryName().NormalizedPath } };
                            foreach (var meta in metaData)
                            {
                                metaDataDoc.Add(meta.Key, meta.Value);
                            }
                            db.FileStorage.SetMetadata(uniqueId, metaDataDoc);
                        }
                        catch (Exception ex)
                        {
                            // An upload or metadata error ends the method at once without a retry,
                            // because return false leaves the loop.
                            Logger.LogError(ex, "Fehler beim Speichern der Datei '{filePath}' in der Datenbank '{databasePath}'", filePath, databasePath);
                            return false;
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    currentTry++;
                    if (currentTry == 5)
                    {
                        Logger.LogError(ex, "Fehler beim Speichern von Dateien in der Datenbank '{databasePath}'", databasePath);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does not delete an existing database, unlike SaveFilesToDatabase, so the file is added
        /// next to the entries already stored there. No metadata beyond "Directory" is written.
        /// </summary>
        public async Task<bool> SaveFileToDatabase(string databaseName, IComparablePath path, string subDirectory = null)
        {
            var databasePath = RuntimeInformations.GetExecutingDirectory().Combine(subDirectory, databaseName + ".db");
            return await SaveFileToDatabase(databasePath, path);
        }

        /// <summary>
        /// Returns the value stored under metadataKey for the stored file whose name matches
        /// filePath's file name, or null when there is no match or an exception occurs.
        /// </summary>
        public async Task<string> GetFileMetadataValue(IComparablePath databasePath, IComparablePath filePath, string metadataKey)
        {
            var connectionString = new ConnectionString($"Filename={databasePath};");
            try
            {
                using (var db = new LiteDatabase(connectionString))
                {
                    // Matching is by file name only; the directory is checked only when several
                    // entries share the name.
                    var metadata = db.FileStorage.Find(x => x.Filename == filePath.GetFileName().NormalizedPath);
                    if (metadata == null || !metadata.Any())
                    {
                        return null;
                    }
                    if (metadata.Count() > 1)
                    {
                        // Example: entries "app.config" from C:\A and from C:\B, with filePath
                        // C:\B\app.config, leave only the C:\B entry. With a single name match,
                        // this filter is skipped and the directory is never compared.
                        metadata = metadata.Where(x => x.Metadata.ContainsKey("Directory") && x.Metadata["Directory"].AsString == filePath.GetDirectoryName().NormalizedPath);
                    }
                    if (!metadata.Any())
                    {
                        return null;
                    }
                    // The first remaining entry wins; its metadata is searched for the requested
                    // key.
                    return metadata.First().Metadata.FirstOrDefault(x => x.Key == metadataKey).Value;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Laden von Metadaten einer Datei aus der Datenbank '{databasePath}'", databasePath);
            }
            // This is reached only after an exception, because the success paths return from
            // inside the using block.
            await Task.Yield();
            return null;
        }

        /// <summary>
        /// Reads all pairs from the "Entries" collection that SaveKeyValuePairsToDatabase writes.
        /// </summary>
        public async Task<IEnumerable<KeyValuePair<string, object>>> GetRegistryKeysFromDatabase(IComparablePath path)
        {
            var result = new List<KeyValuePair<string, object>>();
            try
            {
                using (var db = new LiteDatabase(path.NormalizedPath))
                {
                    var collection = db.GetCollection<KeyValuePair<string, object>>("Entries");
                    var entries = collection.FindAll();
                    // AddRange adds entries one at a time, so if reading fails midway, the
                    // returned list can hold the entries read before the failure.
                    result.AddRange(entries);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Laden von KeyValue Paaren in der Datenbank '{path}'", path);
            }
            await Task.Yield();
            return result;
        }


        /// <summary>
        /// Rewrites &lt;executing dir&gt;/Backup/&lt;databaseName&gt;.db from scratch with one
        /// document per pair in "Entries". A pair that fails to insert is logged and skipped, and
        /// the result is still true.
        /// </summary>
        public async Task<bool> SaveKeyValuePairsToDatabase(string databaseName, IEnumerable<KeyValuePair<string, object>> keyValuePairs)
        {
            var databasePath = RuntimeInformations.GetExecutingDirectory().Combine("Backup", databaseName + ".db");
            await FileSystemManager.DirectoryCreateAsync(databasePath.GetDirectoryName());
            // As in SaveFilesToDatabase, nothing is written unless DeleteFile returns true.
            if (await FileSystemManager.DeleteFile(databasePath))
            {
                var connectionString = new ConnectionString($"Filename={databasePath};");
                try
                {
                    using (var db = new LiteDatabase(connectionString))
                    {
                        var collection = db.GetCollection<KeyValuePair<string, object>>("Entries");

                        foreach (var keyValuePair in keyValuePairs)
                        {
                            try
                            {
                                collection.Insert(keyValuePair);
                            }
                            catch (Exception ex)
                            {
                                Logger.LogError(ex, "Fehler beim Speichern des KeyValue Paars Key:'{key}' Value:'{value}' in der Datenbank '{databasePath}'", keyValuePair.Key, keyValuePair.Value, databasePath);
                            }
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Fehler beim Speichern von KeyValue Paaren in der Datenbank '{databasePath}'", databasePath);
                }
            }
            return false;
        }

        /// <summary>
        /// Inserts one raw document with an explicit id into the named collection, creating the
        /// database and its directory if needed.
        /// </summary>
        public async Task<bool> AddDocumentToCollectionInDatabase(IComparablePath databasePath, string collectionName, BsonValue id, BsonDocument document)
        {
            await FileSystemManager.DirectoryCreateAsync(databasePath.GetDirectoryName());
            var connectionString = new ConnectionString($"Filename={databasePath};");
            try
            {
                using (var db = new LiteDatabase(connectionString))
                {
                    try
                    {
                        var collection = db.GetCollection(collectionName);
                        // Inserting an id that already exists in the collection throws, which is
                        // logged and turned into false.
                        collection.Insert(id, document);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Fehler beim hinzufügen eines Dokumentes in die Collection '{collectionName}' in der Datenbank '{databasePath}'", collectionName, databasePath);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Speichern einer Collection in der Datenbank '{databasePath}'", databasePath);
            }
            return false;
        }

        /// <summary>
        /// Inserts one element into the collection that LiteDB derives from T, which is why the
        /// error log names typeof(T).Name as the collection.
        /// </summary>
        public async Task<bool> AddToDatabase<T>(IComparablePath databasePath, T element)
        {
            await FileSystemManager.DirectoryCreateAsync(databasePath.GetDirectoryName());
            var connectionString = new ConnectionString($"Filename={databasePath};");
            try
            {
                using (var db = new LiteDatabase(connectionString))
                {
                    try
                    {
                        var collection = db.GetCollection<T>();
                        collection.Insert(element);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Fehler beim hinzufügen eines Dokumentes in die Collection '{name}' in der Datenbank '{databasePath}'", typeof(T).Name, databasePath);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler beim Speichern einer Collection in der Datenbank '{databasePath}'", databasePath);
            }
            return false;
        }

        /// <summary>
        /// Clears the read-only attribute of an existing file and reports whether it was set, so
        /// that SetIsReadOnly can restore it. A missing file or a null FileInfo gives false.
        /// </summary>
        private bool RemoveIsReadOnly(IComparablePath targetPath)
        {
            var wasReadOnly = false;

            if (FileSystemManager.FileExists(targetPath))
            {
                var fileinfo = FileSystemManager.GetFileInfo(targetPath);
                if (fileinfo is not null)
                {
                    wasReadOnly = fileinfo.IsReadOnly;
                    fileinfo.IsReadOnly = false;
                }
            }

            return wasReadOnly;
        }

        /// <summary>
        /// Sets the read-only attribute back only when RemoveIsReadOnly reported it as set;
        /// otherwise the file is left as it is.
        /// </summary>
        private void SetIsReadOnly(bool hasWriteRestriction, IComparablePath targetPath)
        {
            if (hasWriteRestriction)
            {
                var fileinfo = FileSystemManager.GetFileInfo(targetPath);
                if (fileinfo is not null)
                {
                    fileinfo.IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// The caller owns the returned database and must dispose it, which fits the
        /// SaveFileToDatabase overload that takes an open LiteDatabase.
        /// </summary>
        public LiteDatabase OpenViaConnectionString(ConnectionString connectionString)
        {
            return new LiteDatabase(connectionString);
        }

        public void EnsureIndex(LiteDatabase db, string indexName)
        {
            // "_files" is the collection where LiteDB file storage keeps file entries, so this
            // adds a non-unique index on a field of those entries, for example "filename".
            db.GetCollection("_files").EnsureIndex(indexName, false);
        }
    }
}
