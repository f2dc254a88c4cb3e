using System;

namespace IxveNor.Setup.Share.Enum.Builder
{
    /// <summary>
    /// ExactSameFile currently behaves like All.
    /// </summary>
    public enum FileMergeMode
    {
        /// <summary>
        /// Alle werden Gemergt
        /// </summary>
        All = 0,

        /// <summary>
        /// Alle mit selben Dateinamen ohne Berücksichtigung von Kultur und Runtime-Info
        /// </summary>
        SameFileName = 1,

        /// <summary>
        /// wird aktuell nicht genutzt -> derzeit "All"
        /// </summary>
        ExactSameFile = 2
    }
}
