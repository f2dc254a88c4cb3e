/*
 * Describes a setup step that deregisters a DLL. It carries only a folder and a file name, and the
 * constructor tags the step as SetupFunktionen.DeregistriereDll and passes the four timing flags
 * to the SetupFunktion base.
 */
namespace IxveNor.Setup.Share.Helper.Funktionen;


using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Setup;

public class DeregistriereDll : SetupFunktion
{
    public DeregistriereDll()
    {

    }

    public DeregistriereDll(ComparablePath pfad, ComparablePath dateiname, bool beiInstallation = false, bool beiDeinstallation = false, bool davor = false, bool danach = false)
        : base(SetupFunktionen.DeregistriereDll, beiInstallation, beiDeinstallation, davor, danach)
    {
        Pfad = pfad;
        Dateiname = dateiname;
    }

    public ComparablePath Dateiname
    {
        get;
        set;
    }

    public ComparablePath Pfad
    {
        get;
        set;
    }
}
