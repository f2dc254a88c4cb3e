/*
 * Kinds of engine resource data: setup information, translations, icons, progress images.
 */
namespace IxveNor.Setup.Share.Enum
{
    public enum HoleDatenAusEngineResourcen
    {
        Setupinformationen,
        Setupuebersetzungen,
        Icons,
        Installationsverlaufsbilder
    }
}
