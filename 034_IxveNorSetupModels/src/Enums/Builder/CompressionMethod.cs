namespace IxveNor.Setup.Models.Enums.Builder
{
    /// <summary>
    /// The names are the compressor's method names (-m0).
    /// </summary>
    public enum CompressionMethod
    {
        None = 0,
        LZMA = 1,
        LZMA2 = 2
    }
}
