/*
 * Every write is asynchronous and reports success as a bool, while every read returns its data
 * directly. Installations and their package settings are stored separately under the same
 * identifier, so deleting an installation and deleting its package settings are two separate
 * calls. The last configuration is stored as a SetupBase and read back as an InstallerSetup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Installation
{
    /// <summary>
    /// The uninstaller's database: installations, their package settings, icons and the last
    /// setup configuration.
    /// </summary>
    public interface IUninstallationLiteDbManager
    {
        Task<bool> DeleteInstallation(string identifier);
        Task<bool> InsertInstallation(InstallationInformation informations);
        Task<IEnumerable<InstallationInformation>> GetInstallations();
        Task<bool> AddOrUpdateIcons(IEnumerable<Icon> icons);
        List<Icon> GetIcons();
        Task<bool> DeleteInstallationPackageSettings(string identifier);
        Task<bool> InsertPackageSettings(string identifier, IEnumerable<PackageSettings> packages);
        Task<bool> RemoveFromInstalledPackages(string instanceNumber, IEnumerable<string> removedPackageIdentifiers);
        /// <summary>
        /// Despite its name, this returns the package settings stored for the identifier, not
        /// InstallationInformation records.
        /// </summary>
        IEnumerable<PackageSettings> GetInstallationInformations(string identifier);
        Task<bool> InsertLastInstallationConfig(SetupBase setupConfig);
        InstallerSetup GetLastInstallationConfig();
    }
}
