using System;
using System.Threading.Tasks;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Installation
{
    /// <summary>
    /// The installation itself, step by step, in the order the silent installation and the
    /// installer's progress page call it.
    /// </summary>
    public interface IInstallationManager
    {
        Task<bool> EncryptDatabaseSettings();

        /// <summary>
        /// Selects the installation named by the start parameters; false when none is named.
        /// </summary>
        Task<bool> SelectInstallationViaStartparameter();

        Task<bool> WriteSetupLand();

        Task<bool> BackupRegistry();

        Task<bool> InstallExternPrograms();

        /// <summary>
        /// Runs the setup functions of the packages to install that the filter lets through.
        /// </summary>
        Task<bool> ExecuteFunctions(Func<SetupFunction, bool> filter);

        /// <summary>
        /// Installs the selected packages; a blocked file is handed to getFileIsBlockedAction,
        /// whose answer says what to do with it.
        /// </summary>
        Task<bool> InstallProducts(Func<IComparablePath, BlockingProcess, Task<FileIsBlockedResult>> getFileIsBlockedAction);

        Task<bool> FinishIndependentProductInstallation();

        Task<bool> RemoveObsoleteOldFiles();

        Task<bool> FinishInstallation();

        Task<bool> CreateUninstall();

        Task<bool> CopySetupToTarget();

        Task<bool> CopyPartnerData();

        void SetInstallationDone();

        bool IsInstallationDone();

        Task<double> GetActualProgress();

        Task<double> CalculateMaxProgress();

        /// <summary>
        /// Runs the checks before the installation; checkFunction decides about a failed check.
        /// </summary>
        Task<bool> ExecuteCheck(Func<ExecuteCheckResult, Task<bool>> checkFunction);
    }
}
