/*
 * Holds the package type, target folder and file name, stored-file identifier and temp path for
 * one file to be extracted.
 */
using Newtonsoft.Json;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class ExtractFile : IExtractFile
    {
        public string PackageTyp { get; set; }

        public ComparablePath ZielPfad { get; set; }

        public ComparablePath ZielDateiname { get; set; }

        public string FileIdentifier { get; set; }

        public ComparablePath TempPfad { get; set; }
    }
}
