/*
 * Holds SetupLand, the installation data directory and server and client flags, with no LiteDB
 * attributes.
 */
namespace IxveNor.Setup.Models.Installation
{
    public class InstallationSetupFile
    {
        public string SetupLand { get; set; }

        public string InstallationDataDirectory { get; set; }

        public bool IsServerInstallation { get; set; }

        public bool IsClientInstallation { get; set; }
    }
}
