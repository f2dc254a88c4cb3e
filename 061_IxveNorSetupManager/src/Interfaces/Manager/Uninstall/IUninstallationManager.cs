/*
 * Offers the uninstaller the same kind of steps the installer has, each reporting success.
 * Progress is reported against CalculateMaxProgress. The blocked-file callback of
 * UninstallProducts receives the path and a string, not a BlockingProcess.
 */
using System;
using System.Threading.Tasks;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Uninstall
{
    /// <summary>
    /// The uninstallation itself, step by step.
    /// </summary>
    public interface IUninstallationManager
    {
        Task<bool> BackupRegistry();
        Task<bool> BackupTargetDirectories();
        Task<double> CalculateMaxProgress();
        Task<bool> FinishUninstallation();
        Task<double> GetActualProgress();
        bool IsUninstallationDone();
        void SetUninstallationDone();
        Task<bool> UninstallProducts(Func<IComparablePath, string, Task<FileIsBlockedResult>> getFileIsBlockedAction);
        Task<bool> ExecuteFunctions(Func<SetupFunction, bool> filter);
    }
}
