namespace IxveNor.Setup.Manager.Arguments
{
    /// <summary>
    /// The installer's start parameters.
    /// </summary>
    public class InstallerArguments
    {
        /// <summary>
        /// Installs without the wizard.
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// Installs into this path without asking.
        /// </summary>
        public string AutomaticInstallationInstallPath { get; set; }

        /// <summary>
        /// Takes the installation's settings from the setup's ini file.
        /// </summary>
        public bool AutomaticInstallWithIniFile { get; set; }

        /// <summary>
        /// Makes no backup of the installation before it is updated.
        /// </summary>
        public bool NoBackup { get; set; }

        public bool LogDebug { get; set; }
    }
}
