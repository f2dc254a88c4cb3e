/*
 * Implements IZip by forwarding whole-folder compression and decompression to ZipArchivHelper and
 * handling everything else through ArchiveFile. The query methods open the archive at the given
 * path and read its entry list without extracting anything.
 */
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.Setup;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace IxveNor.Setup.Share.Models.External
{
    public class ZipMethods : IZip
    {
        public bool KomprimiereGesamtenOrdner(ComparablePath ordnerName, ComparablePath zipDateiName, out string fehler)
        {
            return ZipArchivHelper.KomprimiereGesamtenOrdner(ordnerName, zipDateiName, out fehler);
        }

        /// <summary>
        /// Builds the archive with UTF-8 names and the library's default compression, not the BZip2
        /// settings of ArchiveFile's parameterless constructor.
        /// </summary>
        public IArchiveFile CreateZipArchive(ICompression compression = null)
        {
            return new ArchiveFile(Encoding.UTF8);
        }

        public IArchivEntry CreateFileEntry(IArchiveFile archive, ComparablePath quellPfad, ComparablePath zielPfad, string comment)
        {
            var entry = archive.AddFile(quellPfad, zielPfad);
            entry.Comment = comment;
            return entry;
        }

        /// <summary>
        /// Matches the normalized path text against the stored entry names.
        /// </summary>
        public bool FileIsAlreadyInArchive(IArchiveFile archive, ComparablePath archivPfad)
        {
            return archive.ContainsEntry(archivPfad?.NormalizedPath);
        }

        public void Save(IArchiveFile archive, ComparablePath zielname)
        {
            archive.Save(zielname);
        }

        public long GetExtractedFileSize(ComparablePath pfad)
        {
            var archiv = new ArchiveFile(pfad);
            // Sums the stored uncompressed sizes. For example, entries of 100 and 250 bytes give
            // 350.
            return archiv.Entries.Select(x => x.UncompressedSize).Sum();
        }

        public List<ComparablePath> GetExecutableFilePaths(ComparablePath pfad)
        {
            var archiv = new ArchiveFile(pfad);
            // Lower-casing makes the suffix test case-insensitive: "Setup.EXE" matches, but
            // "app.exe.config" does not.
            return archiv.Entries.Where(x => x.FileName?.ToLower()?.EndsWith(".exe") == true)
                .Select(x => new ComparablePath(x.FileName)).ToList();
        }

        public bool DekomprimiereGesamtenOrdner(ComparablePath zipDateiName, ComparablePath zielOrdnerName, ILogging logging, out string fehler)
        {
            return ZipArchivHelper.DekomprimiereGesamtenOrdner(zipDateiName, zielOrdnerName, logging, out fehler);
        }

        /// <summary>
        /// Returns null after logging when the file cannot be read as a zip. The other query
        /// methods let failures reach the caller.
        /// </summary>
        public IArchiveFile OpenZipArchvie(ComparablePath pfad, ILogging logging)
        {
            return ArchiveFile.Read(pfad, logging);
        }

        public List<ComparablePath> GetFiles(ComparablePath pfad)
        {
            var archiv = new ArchiveFile(pfad);
            return archiv.Entries.Select(x => new ComparablePath(x.FileName)).ToList();
        }
    }
}
