/*
 * Two enums: MandantTyp numbered 0 to 4, and MandantenLand, which has FunktionsLand's names and
 * numbers but none of its attributes.
 */
namespace IxveNor.Abstractions
{
    public enum MandantTyp
    {
        Produktiv = 0,
        Test = 1,
        Sicherung = 2,
        Vorlage = 3,
        Konsolidierung = 4
    }

    public enum MandantenLand
    {
        Schweiz = 0,
        Deutschland = 1,
        Oesterreich = 2
    }
}
