/*
 * Holds the package type and temp path used when extracting a package database.
 */
using Newtonsoft.Json;
using IxveNor.DotNetInformation;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class ExtractPackageDatabase : IExtractPackageDatabase
    {
        public string PackageTyp { get; set; }
        
        public ComparablePath TempPfad { get; set; }
    }
}
