/*
 * Logs its opening and has the view model load its settings whenever the control is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation;

/// <summary>
/// Interaktionslogik für InstallationOptions.xaml
/// </summary>
public partial class InstallationOptions : UserControl
{
    public InstallationOptions()
    {
        App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(InstallationOptions));
        InitializeComponent();

        // Loaded can fire again when the control re-enters the visual tree, so settings are
        // reloaded each time.
        Loaded += (s, e) =>
        {
            if (DataContext is InstallationOptionsViewModel vm)
            {
                vm.LoadSettings();
            }
        };
    }
}
