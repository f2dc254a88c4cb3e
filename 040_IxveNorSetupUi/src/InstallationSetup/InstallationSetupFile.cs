/*
 * Shape of the JSON file: a land code and an optional data directory.
 */
using System.Windows;

namespace IxveNor.Setup.Ui.InstallationSetup
{
	public class InstallationSetupFile
	{
        public string SetupLand
        {
            get;
            set;
        }
        public string InstallationDataDirectory
        {
            get;
            set;
        }
    }
}
