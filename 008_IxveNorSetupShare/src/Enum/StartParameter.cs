namespace IxveNor.Setup.Share.Enum
{
    /// <summary>
    /// Options given when the setup is started. The names may be matched against command-line text,
    /// so renaming can break existing calls.
    /// </summary>
    public enum StartParameter
    {
        /// <summary>
        /// Installiert im silent (ohne Installationsbildschirme)
        /// </summary>
        Silent,
        /// <summary>
        /// Dateien werden während der Installation abweichend von der Angabe des Paketbuilders nicht entfernt
        /// </summary>
        DateienNichtEntfernen,
        /// <summary>
        /// Führt die Installation im Testmodus aus. Daten im Registry werden nicht entfernt - nur das Programmverzeichnis wird gelöscht
        /// </summary>
        TestMode,
        /// <summary>
        /// Startet das Programm in der vorhandenen Sprache zeigt aber zuvor den Temppfad an. Paramet -setup [x]
        /// </summary>
        TemppfadAuswahl,
        /// <summary>
        /// Legt den Installationspfad fest.
        /// </summary>
        InstallPath,

        /// <summary>
        /// NoBackup has no description here. Its effect is decided where it is read.
        /// </summary>
        NoBackup,
        /// <summary>
        /// Deinstalliert IxveNor.
        /// </summary>
        Uninstall
    }
}
