/*
 * Describes a setup step that checks the version of an XML file against a version string,
 * optionally only for server installations. The base receives the kind PruefeXmlVersion together
 * with the install, uninstall, before and after flags.
 */
using IxveNor.Setup.Share.Enum;
using System;

namespace IxveNor.Setup.Share.Helper.Funktionen
{
    public class PruefeXmlVersion : Models.Packages.SetupFunktion
    {
        public PruefeXmlVersion()
        {
        }

        public PruefeXmlVersion(Models.Setup.ComparablePath dateiPfad, string version, bool beiInstallation = false, bool beiDeinstallation = false, bool davor = false, bool danach = false, bool nurWennServerInstallation = false)
            : base(SetupFunktionen.PruefeXmlVersion, beiInstallation, beiDeinstallation, davor, danach)
        {
            DateiPfad = dateiPfad;
            Version = version;
            NurWennServerInstallation = nurWennServerInstallation;
        }

        public Models.Setup.ComparablePath DateiPfad { get; set; }

        public string Version { get; set; }

        public bool NurWennServerInstallation { get; set; }
    }
}
