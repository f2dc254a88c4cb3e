/*
 * Carries the file name of a payload to extract.
 */
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Archive
{
    public interface IExtractPayload
    {
        ComparablePath FileName { get; set; }
    }
}
