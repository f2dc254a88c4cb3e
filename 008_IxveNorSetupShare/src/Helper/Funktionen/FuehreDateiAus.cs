/*
 * Describes a setup step that runs a file given as a directory and a file name plus a start
 * parameter string. Flags can limit the step to server installations or to COM server
 * registration, and an optional condition can be attached. The base SetupFunktion receives the
 * kind FuehreDateiAus together with the install, uninstall, before and after flags.
 */
using Newtonsoft.Json;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;

namespace IxveNor.Setup.Share.Helper.Funktionen
{
    public class FuehreDateiAus : Models.Packages.SetupFunktion
    {
        public FuehreDateiAus()
        {
        }

        /// <summary>
        /// Bedingung is set here but declared on the base class; every flag defaults to false and
        /// the condition to null.
        /// </summary>
        public FuehreDateiAus(Models.Setup.ComparablePath pfad, Models.Setup.ComparablePath dateiname, string parameter, bool beiInstallation = false, bool beiDeinstallation = false, bool davor = false, bool danach = false, bool nurMitComServer = false, bool nurWennServerInstallation = false, string bedingung = null)
            : base(SetupFunktionen.FuehreDateiAus, beiInstallation, beiDeinstallation, davor, danach)
        {
            Pfad = pfad;
            Dateiname = dateiname;
            NurWennServerInstallation = nurWennServerInstallation;
            NurWennComServerRegistrierung = nurMitComServer;
            Bedingung = bedingung;
            StartParameter = parameter;
        }

        public Models.Setup.ComparablePath Pfad { get; set; }
        public Models.Setup.ComparablePath Dateiname { get; set; }
        public string StartParameter { get; set; }
        public bool NurWennComServerRegistrierung { get; set; }
        public bool NurWennServerInstallation { get; set; }
    }
}
