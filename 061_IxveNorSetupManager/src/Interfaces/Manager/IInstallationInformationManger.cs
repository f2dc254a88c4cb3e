using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    /// <summary>
    /// Stores installation information in a file under the installation path; Merge combines it
    /// with the package settings from the delivered configuration.
    /// </summary>
    public interface IInstallationInformationManger
    {
        /// <summary>
        /// Reads informations about the installation on the customer machine.
        /// </summary>
        /// <param name="installationPath">The path where the product is installed on the customers machine.</param>
        Task<InstallationInformation> Read(IComparablePath installationPath);

        /// <summary>
        /// Writes informations about the installation to the customer machine.
        /// </summary>
        /// <param name="installationPath">The path where the product is installed on the customers machine.</param>
        /// <param name="installationInformation">All informations about the installation.</param>
        Task<bool> Write(IComparablePath installationPath, InstallationInformation installationInformation);

        /// <summary>
        /// Merges the installation informations with the informations from the delivered configuration.
        /// </summary>
        /// <param name="installationPath">The path where the product was installed.</param>
        /// <param name="installationInformation">The existing installation infos.</param>
        /// <param name="packageConfigs">The installation informations from the setup configuration.</param>
        Task<InstallationInformation> Merge(IComparablePath installationPath, InstallationInformation installationInformation, IEnumerable<PackageSettings> packageConfigs);

        /// <summary>
        /// Deletes the installation information file.
        /// </summary>
        /// <param name="installationPath">The base of the installation.</param>
        Task<bool> Delete(IComparablePath installationPath);

        /// <summary>
        /// Checks wether the file exists.
        /// </summary>
        /// <param name="installationPath"></param>
        Task<bool> Exists(IComparablePath installationPath);
    }
}
