using LiteDB;
using IxveNor.Setup.Models.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Wraps LiteDB databases that hold file contents, key-value pairs and metadata for backups and
    /// installations.
    /// </summary>
    public interface ILiteDbManager
    {
        /// <summary>
        /// Returns the connection string for a database by name.
        /// </summary>
        ConnectionString GetDatabaseConnectionString(string database);

        /// <summary>
        /// Returns the connection string for a database by path.
        /// </summary>
        ConnectionString GetConnectionString(IComparablePath databasePath);

        /// <summary>
        /// Saves a list of files to the database.
        /// </summary>
        /// <param name="databaseName">Name of the database file.</param>
        /// <param name="subDirectory">An optional subdirectory in the collection to store all files.</param>
        /// <param name="files">The files to store.</param>
        Task<bool> SaveFilesToDatabase(string databaseName, IEnumerable<IComparablePath> files, string subDirectory = null);

        /// <summary>
        /// Saves a list of key value pairs to a table in the database.
        /// </summary>
        /// <param name="databaseName">Name of the database file.</param>
        /// <param name="keyValuePairs">The key-value pair list.</param>
        Task<bool> SaveKeyValuePairsToDatabase(string databaseName, IEnumerable<KeyValuePair<string, object>> keyValuePairs);
        
        /// <summary>
        /// Saves an item in a file collection.
        /// </summary>
        /// <param name="databaseName">The name of the database.</param>
        /// <param name="subDirectory">The path of the directory in the database.</param>
        /// <param name="path">The original directory on the filesystem.</param>
        Task<bool> SaveFileToDatabase(string databaseName, IComparablePath path, string subDirectory = null);

        /// <summary>
        /// Stores a file in the database in the FILE collection.
        /// </summary>
        /// <param name="databasePath">The path of the database file.</param>
        /// <param name="filePath">The path of the file in the filesystem.</param>
        /// <param name="metaData">Some metadatas which are stored with the file.</param>
        Task<bool> SaveFileToDatabase(IComparablePath databasePath, IComparablePath filePath, params KeyValuePair<string, string>[] metaData);

        /// <summary>
        /// Stores a file as collection item in the file collection.
        /// </summary>
        /// <param name="db">The database instance in which the file should be stored.</param>
        /// <param name="databasePath">The path of the database file.</param>
        /// <param name="filePath">The path of the file in the filesystem.</param>
        /// <param name="content">The file content.</param>
        /// <param name="metaData">Some metadatas which are stored with the file.</param>
        Task<bool> SaveFileToDatabase(LiteDatabase db, IComparablePath databasePath, IComparablePath filePath, byte[] content, params KeyValuePair<string, string>[] metaData);

        /// <summary>
        /// Adds a document to a collection.
        /// </summary>
        /// <param name="collectionName">The name of the collection in which the document shall be added.</param>
        /// <param name="id">The id of the document to add.</param>
        /// <param name="document">The document itself.</param>
        Task<bool> AddDocumentToCollectionInDatabase(IComparablePath databasePath, string collectionName, BsonValue id, BsonDocument document);

        /// <summary>
        /// Saves a object to an collection with the same name as the type of the object.
        /// </summary>
        /// <typeparam name="T">The type of the object to store. Must contain a property "Id".</typeparam>
        /// <param name="databasePath">The path of the databse file.</param>
        /// <param name="element">The object to store.</param>
        Task<bool> AddToDatabase<T>(IComparablePath databasePath, T element);

        /// <summary>
        /// Gets a particular metadata value for a file.
        /// </summary>
        Task<string> GetFileMetadataValue(IComparablePath databasePath, IComparablePath filePath, string metadataKey);

        /// <summary>
        /// Reads all files form the database and stores them on the filesystem.
        /// </summary>
        /// <param name="productBackup">The directory in which the files should be stored.</param>
        Task<bool> ExtractFilesFromDatabase(IComparablePath productBackup);

        /// <summary>
        /// Returns all registry keys which are saved in the database.
        /// </summary>
        /// <param name="path">The basedirectory.</param>
        Task<IEnumerable<KeyValuePair<string, object>>> GetRegistryKeysFromDatabase(IComparablePath path);

        /// <summary>
        /// Returns a new instance of the <see cref="LiteDatabase"/> class.
        /// </summary>
        /// <param name="connectionString">The path the database.</param>
        LiteDatabase OpenViaConnectionString(ConnectionString connectionString);
        /// <summary>
        /// Creates the named index on the given open database; the caller owns the database
        /// instance and must dispose it.
        /// </summary>
        void EnsureIndex(LiteDatabase db, string indexName);
    }
}
