/*
 * Holds the choices of one run as settable properties, with no logic of its own.
 * InstallationManager takes the first InstallationsPath entry marked IsMainPath as the
 * installation directory. It treats only a true IsWorkplaceInstallation as a client installation.
 * EncryptDatabaseSettings fills the two Encrypted SQL properties from their plain counterparts.
 */
using System.Collections.Generic;
using IxveNor.Setup.Manager.Models.Runtime.Installer;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Interfaces.Runtime.Installer
{
    /// <summary>
    /// The choices made for one setup run.
    /// </summary>
    public interface IInstallationOptions
    {
        bool ShouldCreateDesktopIcons { get; set; }
        bool ShouldCreateProgramIcons { get; set; }
        bool ShouldRegisterAsProgramsComServer { get; set; }
        bool CreateSystemRestorePoint { get; set; }
        bool IsServerInstallation { get; set; }
        /// <summary>
        /// Nullable: WriteSetupLand counts both null and false as not a client installation.
        /// </summary>
        bool? IsWorkplaceInstallation { get; set; }
        /// <summary>
        /// At least one entry must be IsMainPath, because InstallationManager calls First on that
        /// condition and throws otherwise.
        /// </summary>
        List<IInstallationPath> InstallationsPath { get; set; }
        ServerInstallationSettings Server { get; set; }
        IComparablePath IniFileDirectory { get; set; }
        string SqlInstanceName { get; set; }
        string SqlPassword { get; set; }
        /// <summary>
        /// Filled by InstallationManager.EncryptDatabaseSettings; it is left empty when encryption
        /// throws.
        /// </summary>
        string SqlPasswordEncrypted { get; set; }
        string SqlUserName { get; set; }
        string SqlUserNameEncrypted { get; set; }
        string SqlSingleUserMode { get; set; }
        string SqlLogin { get; set; }
        bool IsFirstServerInstallation { get; set; }
    }
}
