/*
 * Logs that the view opened. When loaded with a StartPageViewModel as DataContext, it awaits
 * loading of installations and then navigates on to installation selection. With any other
 * DataContext the page stays.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    /// <summary>
    /// Interaktionslogik für StartPage.xaml
    /// </summary>
    public partial class StartPage : UserControl
    {
        public StartPage()
        {
            App.Resolve<Microsoft.Extensions.Logging.ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(StartPage));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is StartPageViewModel vm)
                {
                    await vm.LoadInstallations();
                    App.NavigateTo<InstallationSelectorViewModel>();
                }
            };
        }
    }
}
