/*
 * Wraps one DotNetZip entry behind IArchivEntry and forwards name, comment, size and extraction to
 * it.
 */
using Ionic.Zip;
using IxveNor.Setup.Share.Interfaces.Archive;
using System.IO;
namespace IxveNor.Setup.Share.Models.Archive
{
    public class ArchivEntry : IArchivEntry
    {
        private ZipEntry Entry { get; set; }

        public ArchivEntry(ZipEntry entry)
        {
            Entry = entry;
        }

        public string FileName { get => Entry?.FileName; set => Entry.FileName = value; }

        public string Comment { get => Entry?.Comment; set => Entry.Comment = value; }

        public long UncompressedSize => Entry.UncompressedSize;

        public void Extract(Stream stream)
        {
            // Does nothing when no entry is wrapped. Otherwise it decompresses into the given
            // stream.
            Entry?.Extract(stream);
        }

        public void Extract(string baseDirectory)
        {
            // Writes under baseDirectory using the entry's stored path, and replaces any existing
            // file without asking.
            Entry?.Extract(baseDirectory, ExtractExistingFileAction.OverwriteSilently);
        }
    }
}
