namespace IxveNor.Setup.Models.Enums.Builder
{
    /// <summary>
    /// The explicit numbers are the levels handed on to the compressor (-mx), so they must not be
    /// renumbered.
    /// </summary>
    public enum CompressionLevel
    {
        Speichern = 0,
        Schnellste = 1,
        Schnell = 3,
        Normal = 5,
        Maximum = 7,
        Ultra = 9
    }
}
