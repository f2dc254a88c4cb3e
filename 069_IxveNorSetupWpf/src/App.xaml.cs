/*
 * Starts the installer. It parses the start arguments, builds the logger and the runtime
 * information, and composes a dependency injection container from them. The shared runtime
 * configuration then receives the arguments, the log level, the leftover arguments and the
 * memory-mapped file callback. After the starting language is set and any ini data is read,
 * control splits: the silent path installs and shuts down with the configuration's exit code,
 * while the windowed path shows MainWindow. OnExit copies that exit code into the process exit
 * code whenever the container exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Manager.Models.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.Models;
using IxveNor.Setup.Wpf.ViewModels.Pages;
using IxveNor.Setup.Wpf.ViewModels.Windows;
using IxveNor.Setup.Wpf.Views.Windows;
using IxveNor.Translation;

namespace IxveNor.Setup.Wpf
{
    /// <summary>
    /// The installer: reads the start arguments, composes the managers, the runtime configuration
    /// and the pages, and shows the main window; with /silent it installs without a window and
    /// ends with the exit code of the run.
    /// </summary>
    public partial class App : SetupApplication
    {
        /// <summary>
        /// Kept open for the process that reads them (the server settings of an ini installation).
        /// </summary>
        private static List<MemoryMappedFile> MemoryMappedFiles { get; } = new List<MemoryMappedFile>();

        /// <summary>
        /// Goes through the singleton IAppManager, so it can only be called once OnStartup has
        /// built the ServiceProvider.
        /// </summary>
        public static void NavigateTo<T>() where T : BaseViewModel
        {
            Resolve<IAppManager>().NavigateTo<T>();
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Arguments that StartArguments.Read does not recognise land in this list and are
            // handed to the configuration further down.
            var notParsedArguments = new List<string>();
            var arguments = StartArguments.Read(e.Args, notParsedArguments);
            // The log starts in the temp directory, before any target path is known.
            var logger = new InstallerLogger(new ComparablePath(Path.GetTempPath()));
            var runtimeInformations = new RuntimeInformations(logger, AppDomain.CurrentDomain.BaseDirectory, null);
            runtimeInformations.SetSetupPath(new ComparablePath(Assembly.GetEntryAssembly().Location));

            // From here on Resolve works; OnExit checks ServiceProvider for null because the
            // process can end before this line.
            ServiceProvider = CreateServices(logger, runtimeInformations).BuildServiceProvider();

            var configuration = Resolve<ISetupRuntimeConfiguration>();
            configuration.SetCommandLineOptions(arguments);
            // The log level is read from the configuration only after the command-line options are
            // stored in it.
            logger.SetMinimumLevel(configuration.GetLogLevel());
            configuration.SetNotParsedCommandLineArguments(notParsedArguments);
            configuration.SetCreateMemoryMappedFileAction(CreateMemoryMappedFile);

            // The setup starts in the standard language of its language version.
            var setupConfiguration = configuration.GetSetupConfiguration();
            // The region from the setup configuration picks the default language identifier, which
            // is converted to a legacy culture name before the language is applied.
            OnLanguageChanged(StandardLanguageManager.ConvertIdentifierToLegacyCulture(AppTranslation.Instance.GetDefaultIdentifier(DisplayLanguage.Region(setupConfiguration))));

            if (arguments.AutomaticInstallWithIniFile)
            {
                configuration.ReadOptionsFromInifileData();
            }

            if (arguments.Silent)
            {
                // Message boxes are put into silent mode before the installation runs.
                Resolve<IMessageBoxManager>().SetSilent();
                if (!await Resolve<SilentInstallationManager>().StartSilentInstallation())
                {
                    // A failed run replaces whatever exit code the configuration held with
                    // AutomaticAbort.
                    configuration.SetExitCode(ExitCode.AutomaticAbort);
                }

                Shutdown((int)configuration.GetExitCode());
                return;
            }

            InitTheme(setupConfiguration);
            Resolve<IMessageBoxManager>().SetDispatcher(Dispatcher);
            // MainWindowViewModel is a singleton, so this is the same instance AppManager
            // navigates on.
            MainWindow = new MainWindow { DataContext = Resolve<MainWindowViewModel>() };
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (ServiceProvider != null)
            {
                // The configuration's exit code replaces the one in the event arguments, so the
                // code set by the pages or the silent run becomes the process exit code.
                e.ApplicationExitCode = (int)Resolve<ISetupRuntimeConfiguration>().GetExitCode();
            }

            base.OnExit(e);
        }

        private static IServiceCollection CreateServices(InstallerLogger logger, RuntimeInformations runtimeInformations)
        {
            var services = new ServiceCollection();
            // The one logger instance is registered under both interfaces, so the log and the
            // protocol the pages open come from the same object.
            services.AddSingleton<ILogger>(logger);
            services.AddSingleton<IUserProtocollLogger>(logger);
            services.AddSingleton<IRuntimeInformations>(runtimeInformations);

            services.AddSetupManagers();
            services.AddSingleton<ILegacyRegistryManager, LegacyRegistryManager>();
            services.AddSingleton<ILegacyManager, LegacyManager>();
            services.AddSingleton<IInstallationLiteDbManager, InstallationLiteDbManager>();
            services.AddSingleton<IInstallationManager, InstallationManager>();
            services.AddSingleton<SilentInstallationManager>();

            services.AddSingleton<SetupRuntimeConfiguration>();
            // Both interfaces forward to the one concrete singleton; registering each against the
            // class directly would create separate configurations.
            services.AddSingleton<ISetupRuntimeConfiguration>(x => x.GetRequiredService<SetupRuntimeConfiguration>());
            services.AddSingleton<IRuntimeConfiguration>(x => x.GetRequiredService<SetupRuntimeConfiguration>());

            services.AddSingleton<IAppManager, AppManager>();

            // The language list is computed from the setup configuration on first resolve and then
            // kept.
            services.AddSingleton(x => DisplayLanguage.LizenzFreeLanguages(x.GetRequiredService<ISetupRuntimeConfiguration>().GetSetupConfiguration()));
            services.AddSingleton<MainWindowViewModel>();
            // A page gets a new view model each time it is shown.
            services.AddTransient<StartPageViewModel>();
            services.AddTransient<InstallationSelectorViewModel>();
            services.AddTransient<SetupTypeViewModel>();
            services.AddTransient<SetupTypeUpdateViewModel>();
            services.AddTransient<ProgramSelectorViewModel>();
            services.AddTransient<InstallationOptionsViewModel>();
            services.AddTransient<ExecuteCheckViewModel>();
            services.AddTransient<CheckInstallationPathsViewModel>();
            services.AddTransient<LicenceViewModel>();
            services.AddTransient<ChangeSqlPasswordViewModel>();
            services.AddTransient<CheckOpenProcessesViewModel>();
            services.AddTransient<InstallationProcessViewModel>();
            services.AddTransient<InstallationSuccessViewModel>();
            services.AddTransient<InstallationCanceledViewModel>();
            return services;
        }

        private static void CreateMemoryMappedFile(string name, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            // Capacity is the UTF-8 byte count, e.g. text "abc" gives 3 bytes and "ä" gives 2.
            var file = MemoryMappedFile.CreateOrOpen(name, bytes.Length);
            using (var stream = file.CreateViewStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }

            // The view stream is disposed, but the file is kept in the static list, so the mapping
            // stays referenced for the life of the process.
            MemoryMappedFiles.Add(file);
        }
    }
}
