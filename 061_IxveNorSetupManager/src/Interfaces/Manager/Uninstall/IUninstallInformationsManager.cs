/*
 * AddOrUpdateInstallation stores an installation together with the setup configuration, icons and
 * package settings in a single call. InstallationManager.CreateUninstall calls it with the setup
 * configuration's packages whose type matches an installed package id. The other members read,
 * trim or remove that record by instance number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Uninstall
{
    /// <summary>
    /// Keeps the record of the installations the uninstaller can remove.
    /// </summary>
    public interface IUninstallInformationsManager
    {
        Task<bool> AddOrUpdateInstallation(SetupBase setupConfig, InstallationInformation info, IEnumerable<Icon> icons, IEnumerable<PackageSettings> packages);
        InstallerSetup GetLastInstallationConfig();
        List<Icon> GetIcons();
        Task<IEnumerable<InstallationInformation>> LoadInstallations();
        IEnumerable<PackageSettings> LoadInstallationPackageConfigurations(string instanceNumber);
        Task<bool> RemoveFromInstalledPackages(string instanceNumber, IEnumerable<string> removedPackageIdentifiers);
        Task<bool> RemoveInstallation(string instanceNumber);
    }
}
