using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Arguments;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Interfaces.Runtime.Installer
{
    /// <summary>
    /// The installer's runtime state: start parameters, the installations found, the one chosen
    /// for an update, the selected programs and the cancel flags.
    /// </summary>
    public interface ISetupRuntimeConfiguration : IRuntimeConfiguration
    {
        /// <summary>
        /// Hands a named text on to another process; set through SetCreateMemoryMappedFileAction.
        /// </summary>
        Action<string, string> CreateMemoryMappedFile { get; }
        ExitCode GetExitCode();
        void SetExitCode(ExitCode exitCode);
        void SetNotParsedCommandLineArguments(IEnumerable<string> args);
        void SetCommandLineOptions(InstallerArguments options);
        LogLevel GetLogLevel();
        InstallerArguments GetStartparameter();
        Task<bool> LoadInstallations();
        IEnumerable<InstallationInformation> GetInstallations();
        void SetUpdateInstallation(InstallationInformation installation, bool resetPackagesToInstall = true);
        void SetSelectedProgramIds(IEnumerable<string> programIdentifiers);
        IEnumerable<PackageSettings> GetSelectedPackageSettings();
        IEnumerable<PackageSettings> GetAllPackagesToInstall();
        IEnumerable<ExternProduct> GetSelectedExternProducts();
        void CalculateVariablePaths();
        IEnumerable<PackageInfo> GetSinglePackageInstallations();
        void SetInstallationWasCanceledByUser();
        bool InstallationWasCanceledByUser();
        void SetInstallationWasCanceled(bool byUser);
        bool InstallationWasCanceled();
        bool ReadOptionsFromInifileData();
        void SetCreateMemoryMappedFileAction(Action<string, string> action);
    }
}
