/*
 * Verzeichnis and its alias DirectoryCleandedUp both equal 1, and None is 0.
 */
namespace IxveNor.Setup.Models.Enums.XmlVariables
{
    public enum Format
    {
        None,
        Verzeichnis,
        DirectoryCleandedUp = Verzeichnis
    }
}
