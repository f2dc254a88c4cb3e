/*
 * Describes a setup step that removes a folder, given as a parent path plus a folder name. The
 * constructor tags the step as SetupFunktionen.EntferneOrdner, passes the timing flags to the
 * SetupFunktion base and stores the other options as given.
 */
namespace IxveNor.Setup.Share.Helper.Funktionen;

using System.Collections.Generic;

using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Setup;

public class EntferneOrdner : SetupFunktion
{
    public EntferneOrdner()
    {

    }

    public EntferneOrdner(ComparablePath pfad, string ordnername, bool beiInstallation = false, bool beiDeinstallation = false, bool davor = false, bool danach = false, bool nurWennServerInstallation = false, bool mussErfolgreichSein = false, List<string>? ignoreFileExtensions = null)
        : base(SetupFunktionen.EntferneOrdner, beiInstallation, beiDeinstallation, davor, danach)
    {
        Pfad = pfad;
        Ordnername = ordnername;
        NurWennServerInstallation = nurWennServerInstallation;
        MussErfolgreichSein = mussErfolgreichSein;
        // The list reference is kept as passed. It stays null when omitted, and later changes the
        // caller makes to the list show through here.
        IgnoreFileExtensions = ignoreFileExtensions;
    }

    public ComparablePath Pfad
    {
        get;
        set;
    }

    public string Ordnername
    {
        get;
        set;
    }

    public bool NurWennServerInstallation
    {
        get;
        set;
    }

    public bool MussErfolgreichSein
    {
        get;
        set;
    }

    public List<string>? IgnoreFileExtensions
    {
        get;
        set;
    }
}
