/*
 * Describes a setup step that acts on a Windows service by name, where the action is a free
 * string, and the base receives the kind WindowsService.
 */
using IxveNor.Setup.Share.Enum;

namespace IxveNor.Setup.Share.Helper.Funktionen
{
    public class WindowsServiceAktion : Models.Packages.SetupFunktion
    {
        public WindowsServiceAktion()
        {
        }

        public WindowsServiceAktion(string name, string aktion, bool beiInstallation = false, bool beiDeinstallation = false, bool davor = false, bool danach = false)
            : base(SetupFunktionen.WindowsService, beiInstallation, beiDeinstallation, davor, danach)
        {
            ServiceName = name;
            Aktion = aktion;
        }

        public string ServiceName { get; set; }

        public string Aktion { get; set; }
    }
}
