namespace IxveNor.Setup.Share.Enum
{
    /// <summary>
    /// Legt die geplante Operation fest
    /// </summary>
    public enum GeplanteOperation
    {
        /// <summary>
        /// Für Außenstehende: es ist nichts geplant
        /// </summary>
        Nichts,

        /// <summary>
        /// Downgrade and Update describe the direction of a version change against the installed
        /// version.
        /// </summary>
        Downgrade,

        Update
    }
}
