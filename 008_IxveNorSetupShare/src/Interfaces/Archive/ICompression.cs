/*
 * Compresses a source file into a FileInfo and decompresses a stream into a target folder.
 * CompressData and CompressionParameter expose the settings, and DeleteCompressionFiles removes
 * the compression files.
 */
using System.IO;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    public interface ICompression
    {
        ComparablePath TempFileName { get; }

        bool CompressData { get; }

        FileInfo Compress(ComparablePath sourceFilePath);

        void DeleteCompressionFiles();

        FileInfo DecompressFile(ComparablePath targetDir, Stream compressedStream, ILogging logging);

        string CompressionParameter { get; }
    }
}
