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
        Undefined
    }
}
