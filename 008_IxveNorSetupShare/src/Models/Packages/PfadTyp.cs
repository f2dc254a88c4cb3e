/*
 * Three path kinds: an absolute path, a path under AppData, or a path in the installation.
 */
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Packages
{
    public enum PfadTyp
    {
        AbsoluterPfad,
        AppData,
        Installation,
    }
}
