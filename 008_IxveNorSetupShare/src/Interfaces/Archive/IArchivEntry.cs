using System.IO;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    /// <summary>
    ///     Interface für eine einzelne Datei oder Ordner innerhalb des Archives
    /// </summary>
    public interface IArchivEntry
    {
        /// <summary>
        /// Path of the entry inside the archive.
        /// </summary>
        string FileName { get;set; }
        string Comment { get; set; }
        /// <summary>
        /// Size after extraction in bytes, used for progress and space calculations.
        /// </summary>
        long UncompressedSize { get; }

        void Extract(Stream stream);

        void Extract(string baseDirectory);
    }
}
