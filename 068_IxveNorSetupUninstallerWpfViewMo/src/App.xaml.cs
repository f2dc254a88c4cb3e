using System;
using System.Globalization;
using System.IO;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Manager.Manager.Uninstall;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Manager.Models.Runtime.Uninstaller;
using IxveNor.Setup.Models;
using IxveNor.Setup.Uninstaller.Wpf.Models;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using IxveNor.Setup.Uninstaller.Wpf.Views;
using IxveNor.Translation;
using IxveNor.Uninstaller.Wpf.Manager;

namespace IxveNor.Setup.Uninstaller.Wpf
{
    /// <summary>
    /// The uninstaller: builds the managers and view models, shows the window with the list of
    /// installations and serves the view models' calls of Resolve, NavigateTo and
    /// OnLanguageChanged.
    /// </summary>
    public partial class App : SetupApplication
    {
        public static void NavigateTo<TViewModel>() where TViewModel : BaseViewModel
        {
            Resolve<IAppManager>().NavigateTo<TViewModel>();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The log starts in the temp folder; StartUninstallation moves it into the
            // installation.
            var logger = new UninstallLogger(new ComparablePath(Path.GetTempPath()));
            var languageToken = CultureInfo.CurrentUICulture.Name;

            var services = new ServiceCollection();
            services.AddSingleton<ILogger>(logger);
            services.AddSingleton<IUserProtocollLogger>(logger);
            services.AddSingleton<IRuntimeInformations>(new RuntimeInformations(logger, AppDomain.CurrentDomain.BaseDirectory, StandardLanguageManager.ConvertLegacyCultureToIdentifier(languageToken)));
            services.AddSetupManagers();
            services.AddSingleton<IUninstallRuntimeConfiguration, UninstallRuntimeConfiguration>();
            services.AddSingleton<IRuntimeConfiguration>(x => x.GetRequiredService<IUninstallRuntimeConfiguration>());
            services.AddSingleton<IUninstallationManager, UninstallationManager>();
            services.AddSingleton<IAppManager, AppManager>();
            services.AddSingleton<UninstallerWindowViewModel>();
            // The installation list is loaded once and kept for a return to it; the later pages
            // start anew for each installation.
            services.AddSingleton<UninstallInstanceViewModel>();
            services.AddTransient<UninstallProgramViewModel>();
            services.AddTransient<CheckOpenProcessesViewModel>();
            services.AddTransient<UninstallProcessViewModel>();
            ServiceProvider = services.BuildServiceProvider();

            OnLanguageChanged(languageToken);
            Resolve<IMessageBoxManager>().SetDispatcher(Dispatcher);
            InitTheme(Resolve<IUninstallRuntimeConfiguration>().GetSetupConfiguration());

            var windowViewModel = Resolve<UninstallerWindowViewModel>();
            NavigateTo<UninstallInstanceViewModel>();
            MainWindow = new UninstallerWindow(windowViewModel);
            MainWindow.Show();
        }
    }
}
