/*
 * Six database kinds, numbered explicitly from Daten at 0 to LohnChJahr at 5.
 */
namespace IxveNor.Abstractions
{
    public enum DatabaseType
    {
        Daten = 0,
        StandardMandant = 1,
        ArtikelmanagerMandant = 2,
        LohnChMandant = 3,
        StandardJahr = 4,
        LohnChJahr = 5
    }
}
