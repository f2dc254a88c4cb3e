using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Wpf.ViewModels.Windows;

namespace IxveNor.Setup.Wpf.Manager
{
    /// <summary>
    /// Shows a page by making a new instance of its view model the main window's current page;
    /// the pages left behind form the history that NavigateToPreviousView goes back through.
    /// </summary>
    public class AppManager : IAppManager
    {
        private IServiceProvider ServiceProvider { get; }

        private ILogger Logger { get; }

        private Stack<BaseViewModel> History { get; } = new Stack<BaseViewModel>();

        private MainWindowViewModel mainWindowViewModel;

        private bool navigatingBack;

        private int navigationCount;

        public AppManager(IServiceProvider serviceProvider, ILogger logger)
        {
            ServiceProvider = serviceProvider;
            Logger = logger;
        }

        private MainWindowViewModel MainWindowViewModel
        {
            get
            {
                if (mainWindowViewModel == null)
                {
                    mainWindowViewModel = ServiceProvider.GetRequiredService<MainWindowViewModel>();
                    mainWindowViewModel.ViewModelChanged += (old, current) =>
                    {
                        if (!navigatingBack && old != null)
                        {
                            History.Push(old);
                        }
                    };
                }

                return mainWindowViewModel;
            }
        }

        public void NavigateTo<T>() where T : BaseViewModel
        {
            Logger.LogDebug("Navigiere zu {viewModel}", typeof(T).Name);
            var navigation = ++navigationCount;
            var viewModel = ServiceProvider.GetRequiredService<T>();
            // A page may navigate on from its constructor (CheckOpenProcessesViewModel does when
            // the check is turned off); that later navigation wins.
            if (navigation != navigationCount)
            {
                return;
            }

            MainWindowViewModel.CurrentViewModel = viewModel;
        }

        public void NavigateToPreviousView()
        {
            if (History.Count == 0)
            {
                return;
            }

            navigationCount++;
            navigatingBack = true;
            try
            {
                MainWindowViewModel.CurrentViewModel = History.Pop();
            }
            finally
            {
                navigatingBack = false;
            }
        }

        public void CanCloseApp(bool canCloseApp)
        {
            MainWindowViewModel.SetCanCloseApp(canCloseApp);
        }
    }
}
