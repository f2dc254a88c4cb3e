using System;
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;

namespace IxveNor.Uninstaller.Wpf.Manager
{
    /// <summary>
    /// Sets the page shown by the window's view model; the page view model comes from the service
    /// provider, which decides whether it is a new one.
    /// </summary>
    public class AppManager : IAppManager
    {
        private IServiceProvider ServiceProvider { get; }
        private UninstallerWindowViewModel WindowViewModel { get; }

        private int navigationCount;

        public AppManager(IServiceProvider serviceProvider, UninstallerWindowViewModel windowViewModel)
        {
            ServiceProvider = serviceProvider;
            WindowViewModel = windowViewModel;
        }

        public void NavigateTo<T>() where T : BaseViewModel
        {
            var navigation = ++navigationCount;
            var viewModel = ServiceProvider.GetRequiredService<T>();
            // A page may navigate on from its constructor (CheckOpenProcessesViewModel does when
            // the check is turned off); that later navigation wins.
            if (navigation != navigationCount)
            {
                return;
            }

            WindowViewModel.CurrentViewModel = viewModel;
        }

        public void CanCloseApp(bool canCloseApp)
        {
            WindowViewModel.CanCloseApp = canCloseApp;
        }
    }
}
