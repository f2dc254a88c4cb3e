namespace IxveNor.Setup.Share.Enum
{
    /// <summary>
    /// None applies no formatting.
    /// </summary>
    public enum VariablenFormat
    {
        None,

        /// <summary>
        /// Gibt eine Verzeichnispfad
        /// zurück.
        /// </summary>
        Verzeichnis
    }
}
