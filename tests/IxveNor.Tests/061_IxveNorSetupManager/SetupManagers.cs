/*
 * Builds the installer's and uninstaller's setup managers for the tests over one temp folder, one
 * registry key name and one shared logger. The constructor wires the managers that every test
 * uses, each one built from those already built, and Dispose removes the registry keys under the
 * key name and deletes the folder. The Create methods build the runtime configurations and the
 * managers that depend on them when a test asks. Some hand out fresh instances and others share
 * them inside one call.
 */
using System;
using System.IO;
using LiteDB;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using IxveNor.Setup.Manager.Arguments;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Manager.Uninstall;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Manager.Models.Runtime.Installer;
using IxveNor.Setup.Manager.Models.Runtime.Uninstaller;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Tests.Setup.Manager
{
    /// <summary>
    /// The app's logger stands in for the logger subclass the 068/069 apps bring.
    /// </summary>
    internal class ProtocolLogger : SetupLogger
    {
        /// <summary>
        /// The logging directory is an empty ComparablePath, which CreateLogger below ignores.
        /// </summary>
        public ProtocolLogger() : base(new ComparablePath()) { }

        /// <summary>
        /// Every log call goes to NullLogger.Instance, so the tests write no log files.
        /// </summary>
        protected override ILogger CreateLogger(IComparablePath loggingDirectory) => NullLogger.Instance;
    }

    /// <summary>
    /// The 061 managers composed as the installer and uninstaller compose them, over a temp folder
    /// (the executing directory) and a registry key of the test's own.
    /// </summary>
    internal sealed class SetupManagers : IDisposable
    {
        /// <summary>
        /// Property initializers such as Directory, Logger, SystemManager and IniFileManager run
        /// before this body, so they are ready here; the order below matters because each manager
        /// takes the ones built before it.
        /// </summary>
        public SetupManagers()
        {
            // Creates the random temp folder before anything is placed in it.
            System.IO.Directory.CreateDirectory(Directory);
            // The temp folder serves as the executing directory, with DE as the language.
            RuntimeInformations = new RuntimeInformations(Logger, Directory, "DE");
            RuntimeInformations.SetLocalization("DE", "de-DE");
            // Only sets the path Setup.exe in the temp folder; no file is created there.
            RuntimeInformations.SetSetupPath(new ComparablePath(Path.Combine(Directory, "Setup.exe")));
            // The checksum manager shares the SystemManager that the file system manager gets.
            FileSystemManager = new FileSystemManager(Logger, SystemManager, new CheckSumManager(SystemManager));
            RegistryManager = new RegistryManager(Logger);
            LiteDbManager = new LiteDbManager(Logger, RuntimeInformations, FileSystemManager);
            // Logger is passed for both logger parameters, here as in the other managers that take
            // two.
            BackupManager = new BackupManager(Logger, Logger, FileSystemManager, LiteDbManager, RegistryManager, IniFileManager, RuntimeInformations);
            RuntimeVariablesManager = new RuntimeVariablesManager(Logger, RegistryManager);
            InstallationInformationManger = new InstallationInformationManger(Logger, FileSystemManager, new ZipManager(Logger, FileSystemManager), new XmlManager(Logger));
            UninstallInformationsManager = new UninstallInformationsManager(Logger, FileSystemManager, new UninstallationLiteDbManager(Logger, FileSystemManager, LiteDbManager));
        }

        /// <summary>
        /// A random name for each instance, so tests do not share files.
        /// </summary>
        public string Directory { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The GUID in N format, without hyphens, makes the key name unique for each instance.
        /// </summary>
        public string RegistryKeyName { get; } = "Test_" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Under HKLM the installations' key; the tests' own values stand under the same path in
        /// HKCU.
        /// </summary>
        public string RegistryKey => $@"SOFTWARE\{Branding.CompanyName}\{RegistryKeyName}";

        public ProtocolLogger Logger { get; } = new ProtocolLogger();
        public SystemManager SystemManager { get; } = new SystemManager();
        public RuntimeInformations RuntimeInformations { get; }
        public FileSystemManager FileSystemManager { get; }
        public RegistryManager RegistryManager { get; }
        public LiteDbManager LiteDbManager { get; }
        public IniFileManager IniFileManager { get; } = new IniFileManager(NullLogger.Instance);
        public BackupManager BackupManager { get; }
        public RuntimeVariablesManager RuntimeVariablesManager { get; }
        public InstallationInformationManger InstallationInformationManger { get; }
        public UninstallInformationsManager UninstallInformationsManager { get; }

        /// <summary>
        /// Combines the parts below Directory: PathOf("Data", "SetupInformationen.db") gives
        /// Directory\Data\SetupInformationen.db, and with no parts the result is Directory itself.
        /// </summary>
        public string PathOf(params string[] parts) => Path.Combine(Directory, Path.Combine(parts));

        /// <summary>
        /// Builds a new uninstall configuration on each call, over the shared managers.
        /// </summary>
        public UninstallRuntimeConfiguration CreateUninstallRuntimeConfiguration()
        {
            return new UninstallRuntimeConfiguration(Logger, UninstallInformationsManager, RegistryManager, FileSystemManager, RuntimeInformations);
        }

        /// <summary>
        /// Writes the setup database (Data\SetupInformationen.db) the installer reads its setup from.
        /// </summary>
        public SetupRuntimeConfiguration CreateSetupRuntimeConfiguration(InstallerSetup setup)
        {
            // Creates the Data folder so the database file can be created in it.
            System.IO.Directory.CreateDirectory(PathOf("Data"));
            // Disposing closes the database before the configuration opens the same file.
            using (var database = new LiteDatabase(PathOf("Data", "SetupInformationen.db")))
            {
                // Stores the setup in the collection LiteDB names after the InstallerSetup type.
                database.GetCollection<InstallerSetup>().Insert(setup);
            }

            var configuration = new SetupRuntimeConfiguration(Logger, Logger, new InstallationLiteDbManager(Logger, LiteDbManager, FileSystemManager), RegistryManager,
                FileSystemManager, new LegacyManager(Logger, new LegacyRegistryManager(Logger), FileSystemManager, new XmlManager(Logger)), RuntimeVariablesManager, RuntimeInformations,
                InstallationInformationManger, IniFileManager);
            // Default arguments, as if no command-line options were given.
            configuration.SetCommandLineOptions(new InstallerArguments());
            return configuration;
        }

        /// <summary>
        /// The same SqlServerManager is passed to the extern programs manager and to the functions
        /// manager.
        /// </summary>
        public FunctionsManager CreateFunctionsManager(IRuntimeConfiguration configuration)
        {
            var sqlServerManager = new SqlServerManager(Logger);
            var externProgramsManager = new ExternProgramsManager(Logger, RuntimeInformations, RuntimeVariablesManager, configuration, RegistryManager, FileSystemManager,
                new CompressManager(Logger, RuntimeInformations, FileSystemManager, SystemManager), Logger, sqlServerManager, SystemManager);
            return new FunctionsManager(Logger, configuration, RuntimeVariablesManager, FileSystemManager, externProgramsManager, BackupManager, sqlServerManager,
                RegistryManager, new ServerManager(FileSystemManager, new HttpManager(Logger), Logger), SystemManager);
        }

        /// <summary>
        /// Builds a new SqlServerManager and CompressManager on each call.
        /// </summary>
        public ExternProgramsManager CreateExternProgramsManager(IRuntimeConfiguration configuration)
        {
            return new ExternProgramsManager(Logger, RuntimeInformations, RuntimeVariablesManager, configuration, RegistryManager, FileSystemManager,
                new CompressManager(Logger, RuntimeInformations, FileSystemManager, SystemManager), Logger, new SqlServerManager(Logger), SystemManager);
        }

        /// <summary>
        /// The functions manager and the installation manager get the same backup manager and
        /// extern programs manager passed in, so both work with the same instances.
        /// </summary>
        public InstallationManager CreateInstallationManager(SetupRuntimeConfiguration configuration, BackupManager backupManager, ExternProgramsManager externProgramsManager)
        {
            var functionsManager = new FunctionsManager(Logger, configuration, RuntimeVariablesManager, FileSystemManager, externProgramsManager, backupManager, new SqlServerManager(Logger),
                RegistryManager, new ServerManager(FileSystemManager, new HttpManager(Logger), Logger), SystemManager);
            return new InstallationManager(Logger, Logger, configuration, RuntimeInformations, new InstallationLiteDbManager(Logger, LiteDbManager, FileSystemManager),
                backupManager, RegistryManager, functionsManager, externProgramsManager, IniFileManager, FileSystemManager, RuntimeVariablesManager, InstallationInformationManger,
                UninstallInformationsManager);
        }

        /// <summary>
        /// The silent installation over the installer's managers, with a backup of its own as each
        /// run of the installer has.
        /// </summary>
        public SilentInstallationManager CreateSilentInstallationManager(SetupRuntimeConfiguration configuration)
        {
            // A new backup manager, not the BackupManager property; the installation manager and
            // the silent manager both receive this one.
            var backupManager = new BackupManager(Logger, Logger, FileSystemManager, LiteDbManager, RegistryManager, IniFileManager, RuntimeInformations);
            // One extern programs manager is shared by the silent manager, the open-processes
            // manager and the installation manager.
            var externProgramsManager = CreateExternProgramsManager(configuration);
            return new SilentInstallationManager(Logger, configuration, FileSystemManager, externProgramsManager,
                new OpenProcessesManager(configuration, FileSystemManager, externProgramsManager, RuntimeInformations, RuntimeVariablesManager, SystemManager),
                CreateInstallationManager(configuration, backupManager, externProgramsManager), backupManager, RuntimeVariablesManager);
        }

        /// <summary>
        /// For both hives, deletes the test's key tree below the company key; false means a missing
        /// tree throws no exception, and ?. skips a company key that does not exist.
        /// </summary>
        public void Dispose()
        {
            foreach (var hive in new[] { RegistryHive.LocalMachine, RegistryHive.CurrentUser })
            {
                using (var key = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey($@"SOFTWARE\{Branding.CompanyName}", true))
                {
                    key?.DeleteSubKeyTree(RegistryKeyName, false);
                }
            }

            // Deletes the temp folder with everything in it.
            System.IO.Directory.Delete(Directory, true);
        }
    }
}
