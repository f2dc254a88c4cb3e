/*
 * The chosen setup action; KeinWertGesetzt means none has been set yet.
 */
namespace IxveNor.Setup.Share.Enum
{
    public enum SetupAktion
    {
        KeinWertGesetzt,
        Installieren,
        Aktualisieren,
        Reparieren,
        Deinstallieren
    }
}
