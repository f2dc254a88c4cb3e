using Microsoft.Extensions.DependencyInjection;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using IxveNor.Uninstaller.Wpf.Manager;
using Xunit;

namespace IxveNor.Tests.Setup.Uninstaller.Wpf
{
    public class UninstallerNavigationTests
    {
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

        [Fact]
        public void PageThatGoesOnFromItsConstructorIsNotShown()
        {
            var services = new ServiceCollection();
            services.AddSingleton<IAppManager, AppManager>();
            // The window's runtime configuration and contact sidebar are not used by navigation.
            services.AddSingleton(new UninstallerWindowViewModel(null, null));
            services.AddTransient<SkippedPage>();
            services.AddTransient<NextPage>();
            var provider = services.BuildServiceProvider();

            provider.GetRequiredService<IAppManager>().NavigateTo<SkippedPage>();

            Assert.IsType<NextPage>(provider.GetRequiredService<UninstallerWindowViewModel>().CurrentViewModel);
        }
    }
}
