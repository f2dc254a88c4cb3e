/*
 * Archive extraction modes; only silent overwriting is defined.
 */
namespace IxveNor.Setup.Share.Enum.Archive
{
    public enum ArchiveExtractMethod
    {
        OverwriteSilently
    }
}
