using System.Collections.Generic;
using System.Threading.Tasks;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller
{
    /// <summary>
    /// The uninstaller's runtime state: the installations from the uninstaller database, the one
    /// chosen, the programs selected for removal and the cancel flag.
    /// </summary>
    public interface IUninstallRuntimeConfiguration : IRuntimeConfiguration
    {
        Task<bool> LoadInstallationsFromUninstallerDatabase();

        /// <summary>
        /// Keeps only the loaded installations that still stand in the registry.
        /// </summary>
        Task<bool> ValidateInstallationsFromUninstallerDatabase();

        IEnumerable<InstallationInformation> GetInstallations();

        /// <summary>
        /// The setup configuration the installation with this instance number was made with.
        /// </summary>
        InstallerSetup GetInstallerSetup(string instanceNumber);

        void SetInstallationToUninstall(InstallationInformation installation);

        void SetSelectedProgramIds(IEnumerable<string> programIdentifiers);

        IEnumerable<PackageSettings> GetAllPackagesToUninstall();

        void SetUninstallationWasCanceledByUser();
    }
}
