/*
 * Starts the removal when the page loads and keeps the progress display updated while it runs;
 * both are driven by the page's view model.
 */
using System.Windows.Controls;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Runs the removal and, beside it on the UI thread, the progress refresh.
    /// </summary>
    public partial class UninstallProcess : UserControl
    {
        public UninstallProcess()
        {
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is UninstallProcessViewModel vm)
                {
                    await vm.StartUninstallation();
                }
            };
            // The first handler hands control back at its first await that has not yet completed,
            // so this second handler can start while the removal is still running.
            Loaded += async (s, e) =>
            {
                if (DataContext is UninstallProcessViewModel vm)
                {
                    await vm.RefreshActualProgress();
                }
            };
        }
    }
}
