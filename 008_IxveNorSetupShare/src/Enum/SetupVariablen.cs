/*
 * Lower-case members name setup variables, among them display culture, install, standard and
 * AppData paths, desktop and program menu options, INI login and SQL settings, silent, win64 and
 * the INI file path.
 */
namespace IxveNor.Setup.Share.Enum
{
    /// <summary>
    /// Legt die Variablen für das Setup fest
    /// </summary>
    public enum SetupVariablen
    {
        anzeigekultur,
        appdatapath,
        createdesktopicon,
        createprogrammmenufolder,
        inieinbenutzermodus,
        inidatenverzeichnis,
        inilogin,
        inisqlbenutzerverschluesselt,
        inisqlinstanzname,
        inisqlpasswortverschluesselt,
        installationpath,
        serverinstallation,
        standardpath,
        win64,
        vorgaengerversion,
        silent,
        funktionsland,
        inifilepath
    }
}
