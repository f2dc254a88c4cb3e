/*
 * Wraps LiteDB FileStorage upload and lookup and returns the results as LiteDatabaseFileInfo.
 */
using LiteDB;
using IxveNor.Setup.Share.Interfaces.Archive;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class LiteDatabaseModel : ILiteDb
    {
        public LiteDatabaseFileInfo UploadFile(LiteDatabase database, string identifier, string path)
        {
            return new LiteDatabaseFileInfo(database.FileStorage.Upload(identifier, path));
        }

        /// <summary>
        /// Returns null when nothing is stored under the identifier, rather than an instance with
        /// default values.
        /// </summary>
        public LiteDatabaseFileInfo FindById(LiteDatabase database, string identifier)
        {
            var archivedFile = database.FileStorage.FindById(identifier);
            if (archivedFile == null)
            {
                return null;
            }

            return new LiteDatabaseFileInfo(archivedFile);
        }
    }
}
