/*
 * Installation state of the product: not installed, installed or uninstalled.
 */
namespace IxveNor.Setup.Share.Enum
{
    public enum AktuellerStatus
    {
        NichtInstalliert,
        Installiert,
        Deinstalliert
    }
}
