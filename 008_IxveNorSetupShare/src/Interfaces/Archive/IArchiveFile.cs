/*
 * Contract for an archive that is filled with files, directories, text entries or stream entries,
 * then saved to a path or extracted, and disposed after use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    public interface IArchiveFile: IDisposable
    {
        /// <summary>
        /// Write-only, so a caller can set the temp folder through this interface but never read it
        /// back.
        /// </summary>
        ComparablePath TempFileFolder { set; }

        IArchivEntry AddFile(ComparablePath sourcePath, ComparablePath targetPath);

        void AddDirectory(ComparablePath directoryName);

        void Save(ComparablePath filePath);

        void ExtractAll(ComparablePath targetDir);

        IEnumerable<IArchivEntry> Entries { get; }

        void AddEntry(string content, string entryName);
        void AddEntry(string entryName, Stream stream);
        bool ContainsEntry(string entryName);
    }
}
