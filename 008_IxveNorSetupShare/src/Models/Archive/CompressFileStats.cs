/*
 * Mutable holder for file counts, sizes and a text description of a compression run. It also holds
 * two stopwatches that start stopped and are started and stopped by callers.
 */
using IxveNor.Setup.Share.Interfaces.Archive;
using System.Diagnostics;
namespace IxveNor.Setup.Share.Models.Archive
{
    public class CompressFileStats : ICompressFileStats
    {
        public long FilesCount { get; set; }

        public long CompressedSize { get; set; }

        public long UnCompressedSize { get; set; }

        public string CompressionString { get; set; }

        public Stopwatch CompressionTimer { get; } = new Stopwatch();

        public Stopwatch UploadStreamTimer { get; } = new Stopwatch();
    }
}
