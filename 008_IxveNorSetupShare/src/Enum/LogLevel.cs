namespace IxveNor.Setup.Share.Enum
{
    /// <summary>
    /// Definiert von wie viele Informationen des LogFiles angezeigt werden sollen
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// nur Fehler
        /// </summary>
        Error,

        /// <summary>
        /// nur Fehler und Konsolenausgaben
        /// </summary>
        Console,

        /// <summary>
        /// nur Fehler, Konsolenausgaben und Debugnachrichte
        /// </summary>
        Debug,

        /// <summary>
        /// nur Fehler, Konsolenausgaben, Debug-nachrichten und Debugnachrichten nur in LogFile
        /// </summary>
        DebugInLogfile,

        /// <summary>
        /// alles anzeigen
        /// </summary>
        All
    }
}
