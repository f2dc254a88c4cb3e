namespace IxveNor.Setup.Engine.Enums
{
    /// <summary>
    /// Members are numbered implicitly from 0 in declaration order, Ok being 0 and
    /// UiBeendetMitExitCode 9, so inserting or reordering members changes every later numeric code.
    /// </summary>
    public enum ExitCodes
    {
        /// <summary>
        ///     Alles Ok
        /// </summary>
        Ok,
        /// <summary>
        ///     UI konnte nicht von der Engine gefunden werden
        /// </summary>
        UiNotFound,
        /// <summary>
        ///     Es liegen nicht die nötigen Adminrechte vor
        /// </summary>
        NoAdminRights,
        /// <summary>
        ///     Stage 2 konnte nicht die NugetIntent.zip entpacken"
        /// </summary>
        SetupInfosNotFound,
        /// <summary>
        ///     Es gab einen Downloadfehler
        /// </summary>
        DownloadFehler,
        /// <summary>
        ///     Die Resscourcen konnten nicht entpackt werden
        /// </summary>
        ResourcenKopieFehler,
        /// <summary>
        ///     Das Produkt konnte nicht Gestartet werden.
        /// </summary>
        ProduktInstallationNichtgestartet,
        /// <summary>
        ///     Die Produktinstallation war fehlerhaft
        /// </summary>
        ProduktInstallationFehler,
        /// <summary>
        ///     Die Installation wurde vom Benutzer abgebrochen
        /// </summary>
        AbbruchBenutzer,
        /// <summary>
        ///     UI beendet mit anderem Exit Code
        /// </summary>
        UiBeendetMitExitCode
    }
}
