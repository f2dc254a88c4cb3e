/*
 * On load, fills the installation list through the view model. If the list is empty, the page is
 * skipped: to the setup type page when the setup configuration allows a workplace installation,
 * otherwise to the program selector. A non-empty list keeps this page shown for a choice.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation;

/// <summary>
/// Interaktionslogik für InstallationSelector.xaml
/// </summary>
public partial class InstallationSelector : UserControl
{
    public InstallationSelector()
    {
        App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(InstallationSelector));
        InitializeComponent();


        Loaded += async (s, e) =>
        {
            if (DataContext is InstallationSelectorViewModel installationSelectorViewModel)
            {
                await installationSelectorViewModel.FillInstallationsList();

                // Tested only after FillInstallationsList has completed, so an empty result is
                // final for this load.
                if (!installationSelectorViewModel.Installations.Any())
                {
                    if (installationSelectorViewModel.RuntimeConfiguration
                        .GetSetupConfiguration().WorkplaceInstallationIsPossible)
                    {
                        App.NavigateTo<SetupTypeViewModel>();
                    }
                    else
                    {
                        App.NavigateTo<ProgramSelectorViewModel>();
                    }
                }
            }
        };
    }
}
