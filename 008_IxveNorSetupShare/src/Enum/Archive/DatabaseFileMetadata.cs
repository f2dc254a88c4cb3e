/*
 * Metadata kinds for database file entries; only IsCompressed is defined.
 */
namespace IxveNor.Setup.Share.Enum.Archive
{
    public enum DatabaseFileMetadata
    {
        IsCompressed
    }
}
