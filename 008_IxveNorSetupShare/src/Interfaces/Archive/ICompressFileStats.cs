/*
 * Counters for file count and compressed versus uncompressed bytes, plus read-only stopwatches for
 * compression and upload streaming.
 */
using System.Diagnostics;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    public interface ICompressFileStats
    {
        long FilesCount { get; set; }
        long CompressedSize { get; set; }
        long UnCompressedSize { get; set; }

        Stopwatch CompressionTimer { get; }

        Stopwatch UploadStreamTimer { get; }
    }
}
