/*
 * Describes a setup step that registers an assembly given by directory, file name, start parameter
 * and target framework version. The base receives the kind RegistriereAssembly together with the
 * install, uninstall, before and after flags.
 */
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;

namespace IxveNor.Setup.Share.Helper.Funktionen
{
    public class RegistriereAssembly : Models.Packages.SetupFunktion
    {
        public RegistriereAssembly()
        {
        }

        public RegistriereAssembly(Models.Setup.ComparablePath pfad, Models.Setup.ComparablePath dateiname, string parameter, string frameworkVersion, bool beiInstallation = false, bool beiDeinstallation = false, bool davor = false, bool danach = false)
            : base(SetupFunktionen.RegistriereAssembly, beiInstallation, beiDeinstallation, davor, danach)
        {
            Pfad = pfad;
            Dateiname = dateiname;
            StartParameter = parameter;
            FrameworkVersion = frameworkVersion;
        }

        public Models.Setup.ComparablePath Pfad { get; set; }
        public Models.Setup.ComparablePath Dateiname { get; set; }
        public string StartParameter { get; set; }

        /// <summary>
        /// Kept as free text, and nothing here checks its format.
        /// </summary>
        public string FrameworkVersion { get; set; }
    }
}
