/*
 * Holds only the file name of a payload to extract.
 */
using Newtonsoft.Json;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class ExtractPayload : IExtractPayload
    {
        public ComparablePath FileName { get; set; }
    }
}
