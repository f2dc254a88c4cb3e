namespace IxveNor.Setup.Share.Enum
{
    /// <summary>
    /// Definiert den geplanten Status.
    /// </summary>
    public enum GeplanterStatus
    {
        /// <summary>
        /// Es ist keine Aktion geplant.
        /// </summary>
        Nichts,

        /// <summary>
        /// IxveNor soll installiert werden.
        /// </summary>
        Installieren,

        /// <summary>
        /// IxveNor soll repariert werden.
        /// </summary>
        Reparieren,

        /// <summary>
        /// IxveNor soll deinstalliert werden.
        /// </summary>
        Deinstallieren
    }
}
