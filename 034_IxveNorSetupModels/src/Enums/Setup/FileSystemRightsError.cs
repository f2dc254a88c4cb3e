namespace IxveNor.Setup.Models.Enums.Setup
{
    /// <summary>
    /// Outcome of a file-system rights check; None means no error found.
    /// </summary>
    public enum FileSystemRightsError
    {
        None,
        NotEnoughSpace,
        FileCreateNotPossible,
        FileWriteNotPossible,
        FileReadNotPossible,
        FileDeleteNotPossible,
        SpaceCouldNotBeDetermined,
        DirectoryCreateNotPossible,
        /// <summary>
        /// Undefined comes last, so adding values before it keeps existing numbers only if appended
        /// after.
        /// </summary>
        Undefined,
        // The names the file system manager returns, each the same outcome as the one above it
        // is set to.
        NoError = None,
        PathNotAvailable = DirectoryCreateNotPossible,
        FilePathDoesNotExist = FileCreateNotPossible,
        WriteAccessDenied = FileWriteNotPossible,
        ReadAccessDenied = FileReadNotPossible,
        DeleteAccessDenied = FileDeleteNotPossible,
        CreateOrDeleteAccessDenied = Undefined,
        GetAvailableFreeSpaceFailed = SpaceCouldNotBeDetermined
    }
}
