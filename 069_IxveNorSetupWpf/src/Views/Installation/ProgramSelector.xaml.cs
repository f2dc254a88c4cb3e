/*
 * Logs that the view opened. Once loaded with a ProgramSelectorViewModel as DataContext, it checks
 * requirements. If they fail, it navigates to installation selection; otherwise it loads packages
 * and then preselects them, strictly in that order.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    public partial class ProgramSelector : UserControl
    {
        public ProgramSelector()
        {
            App.Resolve<Microsoft.Extensions.Logging.ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(ProgramSelector));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is ViewModels.Pages.ProgramSelectorViewModel vm)
                {
                    if (!await vm.MeetRequirements())
                    {
                        App.NavigateTo<ViewModels.Pages.InstallationSelectorViewModel>();
                        return;
                    }

                    await vm.LoadPackages();
                    await vm.PreSelectPackages();
                }
            };
        }
    }
}
