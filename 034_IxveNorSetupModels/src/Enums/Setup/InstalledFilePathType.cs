/*
 * Three path kinds, numbered 0 to 2 in declaration order.
 */
namespace IxveNor.Setup.Models.Enums.Setup
{
    public enum InstalledFilePathType
    {
        AbsoluterPfad,
        AppData,
        Installation
    }
}
