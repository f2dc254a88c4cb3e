/*
 * Each member names one setup value in the registry. Together they cover install, AppData and
 * backup paths, the SQL instance, version and date details, desktop, start menu and COM server
 * options, uninstallability, and product, setup and suite identity.
 */
namespace IxveNor.Setup.Share.Enum
{
    /// <summary>
    /// Legt die Registry-Werte fest
    /// </summary>
    public enum SetupRegistryWert
    {
        Instanznummer,
        Installationspfad,
        AppDataPfad,
        ServerInstallation,
        SQLInstanzname,
        Installationsdatum,
        Version,
        InterneVersion,
        StandardXmlVersion,
        InstanzloseSuite,
        Sprachversion,
        DesktopIconsErstellen,
        ComServerRegistrieren,
        StartmenuEintraegeErstellen,
        SetupSicherungspfad,
        Productcode,
        Setupname,
        UnterstuetzteElsterVersion,
        Deinstallierbar,
        Produktname,
        Installationsnummer,
        SuiteName
    }
}
