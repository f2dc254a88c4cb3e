/*
 * Adapts a DotNetZip ZipFile to IArchiveFile, so callers build, open, save and extract .zip
 * archives through ComparablePath values instead of raw strings. Each path is passed on as its
 * NormalizedPath, and a null path becomes a null string for the library. Dispose releases the
 * wrapped ZipFile, so Save, Entries and extraction must run before it.
 */
using Ionic.Zip;
using Ionic.Zlib;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
namespace IxveNor.Setup.Share.Models.Archive
{
    public class ArchiveFile : IArchiveFile, IDisposable
    {
        private ZipFile ZipFile { get; }

        public ComparablePath TempFileFolder { set => ZipFile.TempFileFolder = value?.NormalizedPath; }

        /// <summary>
        /// Every enumeration wraps the entries in new ArchivEntry objects, so wrappers are not
        /// shared between calls.
        /// </summary>
        public IEnumerable<IArchivEntry> Entries => ZipFile.Entries.Select(x => new ArchivEntry(x));

        public ArchiveFile()
        {
            // Only this constructor sets BZip2 with best compression and UTF-8 names. The others
            // keep the library's default compression.
            ZipFile = new ZipFile(Encoding.UTF8)
            {
                CompressionLevel = CompressionLevel.BestCompression,
                CompressionMethod = CompressionMethod.BZip2
            };
        }

        public ArchiveFile(ComparablePath path)
        {
            ZipFile = new ZipFile(path?.NormalizedPath);
        }

        public ArchiveFile(Encoding encoding)
        {
            ZipFile = new ZipFile(encoding);
        }

        private ArchiveFile(ZipFile file)
        {
            ZipFile = file;
        }

        /// <summary>
        /// Any failure is logged and turned into a null result, so callers must check for null
        /// before using the archive.
        /// </summary>
        public static IArchiveFile Read(ComparablePath path, ILogging logging)
        {
            try
            {
                return new ArchiveFile(ZipFile.Read(path?.NormalizedPath));
            }
            catch (Exception ex)
            {
                logging.Exception($"Datei mit dem Pfad {path} konnte nicht als .zip Datei geladen werden.", ex);
            }
            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            ZipFile.Dispose();
        }

        public IArchivEntry AddFile(ComparablePath sourcePath, ComparablePath targetPath)
        {
            return new ArchivEntry(ZipFile.AddFile(sourcePath?.NormalizedPath, targetPath?.NormalizedPath));
        }

        public void AddDirectory(ComparablePath directoryName)
        {
            ZipFile.AddDirectory(directoryName?.NormalizedPath);
        }

        public void Save(ComparablePath filePath)
        {
            ZipFile.Save(filePath?.NormalizedPath);
        }

        public void ExtractAll(ComparablePath targetDir)
        {
            ZipFile.ExtractAll(targetDir?.NormalizedPath, ExtractExistingFileAction.OverwriteSilently);
        }

        /// <summary>
        /// Unlike the stream overload, this one takes the content first and swaps it into the
        /// library's name-then-content order.
        /// </summary>
        public void AddEntry(string content, string entryName)
        {
            ZipFile.AddEntry(entryName, content);
        }

        public void AddEntry(string entryName, Stream stream)
        {
            ZipFile.AddEntry(entryName, stream);
        }

        public bool ContainsEntry(string entryName)
        {
            return ZipFile.ContainsEntry(entryName);
        }
    }
}
