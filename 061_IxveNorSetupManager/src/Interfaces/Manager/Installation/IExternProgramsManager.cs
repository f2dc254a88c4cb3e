/*
 * Declares operations on programs outside the setup: starting processes, checking SQL and Windows
 * password rules, finding processes that run in given folders, downloading and installing external
 * products, and creating shortcuts and restore points.
 */
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Installation
{
    /// <summary>
    /// Provides methods to manage extern software on the machine like the sql server.
    /// </summary>
    public interface IExternProgramsManager
    {
        Task<bool> StartDbCheckerAsync();
        Task<bool> StartProcessAsync(ProcessStartInfo processStartInfo);
        void OpenFile(IComparablePath file);
        Task<bool> SqlPasswordMetRequirments(string password);
        /// <summary>
        /// Yields the NET_API_STATUS type nested in ExternProgramsManager, which MetPasswordPolicy
        /// then takes, so the result of this call feeds the policy check.
        /// </summary>
        ExternProgramsManager.NET_API_STATUS ValidatePassword(SecureString password);
        Task<bool> MetPasswordPolicy(ExternProgramsManager.NET_API_STATUS status);
        /// <summary>
        /// Because of params, callers can pass any number of folders, including none.
        /// </summary>
        Task<List<WindowsProcess>> GetOpenProcessesInFolder(params IComparablePath[] runningInFolders);
        Task<bool> InstallExternProgram(ExternProduct product);
        Task<bool> InstallExternProgram(ExecutableFile executableFile, IEnumerable<Variable> variables);
        /// <summary>
        /// Returns the path of the downloaded file, which InstallDownloadedFile takes along with
        /// the product.
        /// </summary>
        Task<IComparablePath> DownloadFile(string url, string identifier);
        Task<bool> InstallDownloadedFile(IComparablePath path, ExternProduct product);
        Task<IComparablePath> ExtractFileDatabase();
        /// <summary>
        /// The BlockingProcess returned here is the input that TryKillProcess accepts.
        /// </summary>
        Task<BlockingProcess> GetBlockingProcess(IComparablePath path);
        Task<bool> TryKillProcess(BlockingProcess blockingProcess);
        void CreateDesktopShortcut(string applicationPath, string workingDirectory, string targetPath, string description, string iconPath, string arguments);
        Task<string> CreateRestorePoint(string description);
    }
}
