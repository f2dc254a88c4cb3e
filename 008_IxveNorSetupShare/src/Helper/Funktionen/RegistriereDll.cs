/*
 * Describes a setup step that registers a DLL found by directory and file name, with only the
 * install, uninstall, before and after flags besides; the base receives the kind RegistriereDll.
 */
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;

namespace IxveNor.Setup.Share.Helper.Funktionen
{
    public class RegistriereDll : Models.Packages.SetupFunktion
    {
        public RegistriereDll()
        {
        }

        public RegistriereDll(Models.Setup.ComparablePath pfad, Models.Setup.ComparablePath dateiname, bool beiInstallation = false, bool beiDeinstallation = false, bool davor = false, bool danach = false)
            : base(SetupFunktionen.RegistriereDll, beiInstallation, beiDeinstallation, davor, danach)
        {
            Pfad = pfad;
            Dateiname = dateiname;
        }

        public Models.Setup.ComparablePath Pfad { get; set; }
        public Models.Setup.ComparablePath Dateiname { get; set; }
    }
}
