using System;

namespace IxveNor.Setup.Share.Enum.Archive
{
    /// <summary>
    /// The explicit numbers are the levels handed on to the compressor, so they must not be
    /// renumbered.
    /// </summary>
    public enum CompressionLevel
    {
        /// <summary>
        /// Wert: 0 - Speichert nur, ohne Komprimierung. Archiv wird nur in eine Datei zusammengefasst.
        /// </summary>
        Speichern = 0,

        /// <summary>
        /// Wert: 1
        /// </summary>
        Schnellste = 1,

        /// <summary>
        /// Wert: 3
        /// </summary>
        Schnell = 3,

        /// <summary>
        /// Wert: 5
        /// </summary>
        Normal = 5,

        /// <summary>
        /// Wert: 7
        /// </summary>
        Maximum = 7,

        /// <summary>
        /// Wert: 9
        /// </summary>
        Ultra = 9,
    }

    /// <summary>
    /// The explicit values tie each compression method to its stored number.
    /// </summary>
    public enum CompressionMethod
    {
        None = 0,
        LZMA = 1,
        LZMA2 = 2,
        Copy = 3,
    }
}
