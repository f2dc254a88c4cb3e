using LiteDB;
using IxveNor.Setup.Share.Models.Archive;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    /// <summary>
    /// Thin layer over LiteDB file storage, keyed by identifier.
    /// </summary>
    public interface ILiteDb
    {
        /// <summary>
        /// Lädt die Datei anhand des Pfades in eine LiteDatenbank und gibt Informationen zur Datei zurück
        /// </summary>
        /// <returns></returns>
        LiteDatabaseFileInfo UploadFile(LiteDatabase database, string identifier, string path);

        /// <summary>
        /// gibt Informationen anhand des Pfades zur Datei zurück
        /// </summary>
        /// <param name="database"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        LiteDatabaseFileInfo FindById(LiteDatabase database, string identifier);
    }
}
