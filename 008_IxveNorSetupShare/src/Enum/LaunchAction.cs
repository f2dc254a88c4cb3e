namespace IxveNor.Setup.Share.Enum
{
    /// <summary>
    /// Gibt die Aktionen an, die beim Start ausgewählt werden können.
    /// </summary>
    public enum LaunchAction
    {
        /// <summary>
        /// Die Installation soll im Fenster laufen.
        /// </summary>
        Install,

        /// <summary>
        /// Eine Programmreparatur wird im Hintergrund ausgeführt.
        /// </summary>
        Repair,

        /// <summary>
        /// Das Programm wird deinstalliert.
        /// </summary>
        Uninstall,
    }
}
