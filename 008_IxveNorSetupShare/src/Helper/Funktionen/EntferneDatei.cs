/*
 * Describes a setup step that deletes one file, given by folder and file name. The constructor
 * tags the step as SetupFunktionen.EntferneDatei and passes the four timing flags to the
 * SetupFunktion base.
 */
namespace IxveNor.Setup.Share.Helper.Funktionen;


using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Setup;

public class EntferneDatei : SetupFunktion
{
    public EntferneDatei()
    {

    }

    public EntferneDatei(ComparablePath pfad, ComparablePath dateiname, bool beiInstallation = false, bool beiDeinstallation = false, bool davor = false, bool danach = false, bool nurWennServerInstallation = false, string? bedingung = null)
        : base(SetupFunktionen.EntferneDatei, beiInstallation, beiDeinstallation, davor, danach)
    {
        Pfad = pfad;
        Dateiname = dateiname;
        NurWennServerInstallation = nurWennServerInstallation;
        // Bedingung is not declared in this class, so the optional condition goes into the
        // inherited property and stays null when none is given.
        Bedingung = bedingung;
    }

    public ComparablePath Pfad
    {
        get;
        set;
    }

    public ComparablePath Dateiname
    {
        get;
        set;
    }

    public bool NurWennServerInstallation
    {
        get;
        set;
    }
}
