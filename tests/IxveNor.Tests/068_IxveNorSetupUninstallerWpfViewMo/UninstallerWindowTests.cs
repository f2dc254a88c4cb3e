using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using IxveNor.Tests.Setup.Manager;
using IxveNor.Uninstaller.Wpf.Manager;
using Xunit;

namespace IxveNor.Tests.Setup.Uninstaller.Wpf
{
    /// <summary>
    /// The uninstaller database lies in the local application data folder, which Mono takes from
    /// XDG_DATA_HOME: the tests point it at their temp folder.
    /// </summary>
    [Collection("SetupExternalMethods")]
    public class UninstallerWindowTests : IDisposable
    {
        private readonly SetupManagers managers = new SetupManagers();
        private readonly string localApplicationData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public UninstallerWindowTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", managers.PathOf("LocalAppData"));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", localApplicationData);
            managers.Dispose();
        }

        /// <summary>
        /// Goes on from its constructor as CheckOpenProcessesViewModel does when the check is off
        /// (that page's process list holds WPF images, whose types can't load under Mono).
        /// </summary>
        private class SkippedPage : BaseViewModel
        {
            public SkippedPage(IAppManager appManager) => appManager.NavigateTo<NextPage>();
        }

        private class NextPage : BaseViewModel
        {
        }

        /// <summary>
        /// The window over the setup of the last installation the uninstaller database recorded;
        /// the contact sidebar is WPF's part.
        /// </summary>
        private async Task<UninstallerWindowViewModel> Window(InstallerSetup setup)
        {
            await managers.UninstallInformationsManager.AddOrUpdateInstallation(setup, new InstallationInformation { InstanceNumber = "1" }, new List<Icon>(), new List<PackageSettings>());
            return new UninstallerWindowViewModel(managers.CreateUninstallRuntimeConfiguration(), null);
        }

        [Fact]
        public async Task PageThatGoesOnFromItsConstructorIsNotShown()
        {
            var services = new ServiceCollection();
            services.AddSingleton<IAppManager, AppManager>();
            services.AddSingleton(await Window(new InstallerSetup { LanguageSettings = new LanguageSettings { Kuerzel = "D" } }));
            services.AddTransient<SkippedPage>();
            services.AddTransient<NextPage>();
            var provider = services.BuildServiceProvider();

            provider.GetRequiredService<IAppManager>().NavigateTo<SkippedPage>();

            Assert.IsType<NextPage>(provider.GetRequiredService<UninstallerWindowViewModel>().CurrentViewModel);
        }

        [Fact]
        public async Task WindowShowsTheLabelsAndLanguagesOfTheInstalledSetup()
        {
            var window = await Window(new InstallerSetup
            {
                VersionString = "24.1.0.45", ShowBuildNumber = true, VariantName = "IxveNor Finanz", LanguageSettings = new LanguageSettings { Kuerzel = "CH" }
            });

            Assert.Equal(new[] { "IxveNor Finanz", "24.1.0", "45", "CH" }, new[] { window.SetupArt, window.Versionnumber, window.Buildnumber, window.SetupLanguageVersion });
            Assert.True(window.ShowBuildNumber);
            Assert.Contains("fr-CH", window.AvailableLanguages.Select(x => x.Token));
        }
    }
}
