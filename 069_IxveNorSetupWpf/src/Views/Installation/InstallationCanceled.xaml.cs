/*
 * Page for a canceled installation. It logs its opening and passes a mouse click on the protocol
 * element on to the view model's OpenProtocoll.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation;

/// <summary>
/// Interaktionslogik für InstallationCanceled.xaml
/// </summary>
public partial class InstallationCanceled : UserControl
{
    public InstallationCanceled()
    {
        App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(InstallationCanceled));
        InitializeComponent();
    }

    /// <summary>
    /// Does nothing unless the DataContext is an InstallationCanceledViewModel.
    /// </summary>
    private void ShowProtocoll(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is InstallationCanceledViewModel vm)
        {
            vm.OpenProtocoll();
        }
    }
}
