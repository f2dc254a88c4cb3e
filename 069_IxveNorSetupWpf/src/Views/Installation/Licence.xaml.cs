/*
 * Logs its opening, then awaits the view model's LoadLicenceText on load. The text therefore
 * arrives only after the control is shown, and this page does not navigate itself.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation;

/// <summary>
/// Interaktionslogik für Licence.xaml
/// </summary>
public partial class Licence : UserControl
{
    public Licence()
    {
        App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(Licence));
        InitializeComponent();
        Loaded += async (s, e) =>
        {
            if (DataContext is LicenceViewModel vm)
            {
                await vm.LoadLicenceText();
            }
        };
    }
}
