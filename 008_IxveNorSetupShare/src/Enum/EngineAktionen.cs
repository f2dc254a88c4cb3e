/*
 * Names engine steps, such as extracting the payload, uninstaller, XML files or package database,
 * and resetting the temp path.
 */
namespace IxveNor.Setup.Share.Enum
{
    public enum EngineAktionen
    {
        OeffneLizenzdatei,
        EntpackePayload,
        EntpackeUninstaller,
        SetzeInstallationspfadFuerProtokoll,
        EntpackeStandardXml,
        EntpackeDbChecker,
        SetzeTemppfadNeu,
        EntpackePackageDatabase,
        EntfernePackageDatabase
    }
}
