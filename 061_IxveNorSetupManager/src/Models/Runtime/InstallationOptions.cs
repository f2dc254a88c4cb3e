using System.Collections.Generic;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Manager.Models.Runtime.Installer;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    /// <summary>
    /// Collected choices for one setup run; the path list and server settings start non-null so
    /// callers can add to them directly.
    /// </summary>
    public class InstallationOptions : IInstallationOptions
    {
        public bool ShouldCreateDesktopIcons { get; set; }
        public bool ShouldCreateProgramIcons { get; set; }
        public bool ShouldRegisterAsProgramsComServer { get; set; }
        public bool CreateSystemRestorePoint { get; set; }

        public bool IsServerInstallation { get; set; }

        /// <summary>
        /// Null means the workplace choice has not been made yet, as distinct from an explicit no.
        /// </summary>
        public bool? IsWorkplaceInstallation { get; set; }

        /// <summary>
        /// An entry whose VariableName is empty counts as the main installation path.
        /// </summary>
        public List<IInstallationPath> InstallationsPath { get; set; } = new List<IInstallationPath>();

        public ServerInstallationSettings Server { get; set; } =new ServerInstallationSettings();

        /// <summary>
        /// Directory for the ini file; it is null until it is set, since it has no default.
        /// </summary>
        public IComparablePath IniFileDirectory { get; set; }

        /// <summary>
        /// Name der verwendeten Sql-Instanz.
        /// </summary>
        public string SqlInstanceName { get; set; }
        /// <summary>
        /// Passwort für die Windows-Authentifizierung
        /// </summary>
        public string SqlPassword { get; set; }
        /// <summary>
        /// Verschlüsseltes Passwort für die Windows-Authentifizierung
        /// </summary>
        public string SqlPasswordEncrypted { get; set; }
        /// <summary>
        /// Benutzername für die Windows-Authentifizierung
        /// </summary>
        public string SqlUserName { get; set; }
        /// <summary>
        /// Verschlüsselter Benutzername für die Windows-Authentifizierung
        /// </summary>
        public string SqlUserNameEncrypted { get; set; }
        /// <summary>
        /// Beim Setup genommener IxveNor Benutzer zur Passwortänderung.
        /// </summary>
        /// <remarks>
        /// Benötigt für den Killtask, welcher den Namen und sein Passwort benötigt.
        /// </remarks>
        public string SqlSingleUserMode { get; set; }

        /// <summary>
        /// Kept separately from SqlUserName and not derived from it here.
        /// </summary>
        public string SqlLogin { get; set; }
        /// <summary>
        /// Gibt an, ob es die erste Serverinstallation ist.
        /// </summary>
        public bool IsFirstServerInstallation { get; set; }
    }
}
