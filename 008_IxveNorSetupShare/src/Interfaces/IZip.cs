using System.Collections.Generic;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Zip operations for building and unpacking setup archives.
    /// </summary>
    public interface IZip
    {
        /// <summary>
        /// Returns false and fills fehler instead of throwing when compression fails.
        /// </summary>
        bool KomprimiereGesamtenOrdner(ComparablePath ordnerName, ComparablePath zipDateiName, out string fehler);

        /// <summary>
        /// erstellt ein Archiv im Speicher
        /// </summary>
        /// <param name="compression"></param>
        /// <returns></returns>
        IArchiveFile CreateZipArchive(ICompression compression = null);

        /// <summary>
        /// erstellt einen Eintrag im Archiv
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="quellPfad"></param>
        /// <param name="zielPfad"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        IArchivEntry CreateFileEntry(IArchiveFile archive, ComparablePath quellPfad, ComparablePath zielPfad, string comment);

        /// <summary>
        /// prüft, ob eine Datei bereits im Archiv vorhanden ist
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="archivPfad"></param>
        /// <returns>
        /// <para>true = bereits vorhanden</para>
        /// <para>false = noch nicht vorhanden</para>
        /// </returns>
        bool FileIsAlreadyInArchive(IArchiveFile archive, ComparablePath archivPfad);

        /// <summary>
        /// speichert das Archiv im Speicher
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="zielname"></param>
        void Save(IArchiveFile archive, ComparablePath zielname);

        /// <summary>
        /// ermittelt die Dateigröße der entpackten Datei
        /// </summary>
        /// <param name="pfad"></param>
        /// <returns></returns>
        long GetExtractedFileSize(ComparablePath pfad);

        /// <summary>
        /// Lists the executables contained in the archive at pfad.
        /// </summary>
        List<ComparablePath> GetExecutableFilePaths(ComparablePath pfad);
        /// <summary>
        /// On failure returns false with the reason in fehler.
        /// </summary>
        bool DekomprimiereGesamtenOrdner(ComparablePath zipDateiName, ComparablePath zielOrdnerName, ILogging logging, out string fehler);
        /// <summary>
        /// The caller owns the returned archive and must dispose it.
        /// </summary>
        IArchiveFile OpenZipArchvie(ComparablePath pfad, ILogging logging);
        List<ComparablePath> GetFiles(ComparablePath pfad);
    }
}
