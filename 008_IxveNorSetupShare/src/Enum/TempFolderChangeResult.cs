/*
 * Outcome of changing the temp folder. Ok is an alias of Erfolgreich, and the other members name
 * the failed check: space, write, read, delete, space query or directory creation.
 */
namespace IxveNor.Setup.Share.Enum
{
    public enum TempFolderChangeResult
    {
        Erfolgreich,
        Ok = Erfolgreich,
        SpeicherplatzNichtAusreichend,
        DateiSchreibenNichtMoeglich,
        DateiLesenNichtMoeglich,
        DateiLoeschenNichtMoeglich,
        VerfuegbarerSpeicherplatzKonnteNichtErmitteltWerden,
        VerzeichnisKonnteNichtAngelegtWerden
    }
}
