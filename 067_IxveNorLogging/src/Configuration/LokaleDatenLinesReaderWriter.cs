/*
 * Reads and writes the configuration lines as one text file, discarding every IO error. FileName
 * is set only when both constructor arguments are non-blank and the directory can be created.
 * Otherwise it stays null, ReadLines returns an empty array and WriteLines does nothing.
 */
using System.Collections.Generic;
using System.IO;

namespace IxveNor.Logging.Configuration
{
    public class LokaleDatenLinesReaderWriter : ILinesReader, ILinesWriter
    {
        public string FileName { get; }

        public LokaleDatenLinesReaderWriter(string lokaleDatenPfad, string iniFileName)
        {
            if (!string.IsNullOrWhiteSpace(lokaleDatenPfad) && !string.IsNullOrWhiteSpace(iniFileName))
            {
                try
                {
                    Directory.CreateDirectory(lokaleDatenPfad);
                    FileName = Path.Combine(lokaleDatenPfad, iniFileName);
                }
                catch { }
            }
        }

        public string[] ReadLines()
        {
            try
            {
                // A missing file also gives an empty array, leaving the reader with only its base
                // entry.
                if (!string.IsNullOrWhiteSpace(FileName) && File.Exists(FileName))
                {
                    return File.ReadAllLines(FileName);
                }
            }
            catch { }

            return System.Array.Empty<string>();
        }

        public void WriteLines(IEnumerable<string> lines)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(FileName))
                {
                    File.WriteAllLines(FileName, lines);
                }
            }
            catch { }
        }
    }
}
