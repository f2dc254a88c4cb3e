/*
 * On load, searches for open processes through the view model. Only when that search returns true
 * does it move on to the installation process page; otherwise this page stays shown.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation;

/// <summary>
/// Interaktionslogik für CheckOpenProcesses.xaml
/// </summary>
public partial class CheckOpenProcesses : UserControl
{
    public CheckOpenProcesses()
    {
        App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(CheckOpenProcesses));
        InitializeComponent();
        Loaded += async (s, e) =>
        {
            if (DataContext is CheckOpenProcessesViewModel vm && await vm.SearchOpenProcesses())
            {
                App.NavigateTo<InstallationProcessViewModel>();
            }
        };
    }
}
