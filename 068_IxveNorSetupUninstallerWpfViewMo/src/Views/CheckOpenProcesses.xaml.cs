using System.Windows.Controls;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Waits until the listed programs are closed, then goes on to the removal, unless the user
    /// has left this page meanwhile.
    /// </summary>
    public partial class CheckOpenProcesses : UserControl
    {
        public CheckOpenProcesses()
        {
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is CheckOpenProcessesViewModel vm && await vm.SearchOpenProcesses()
                    && App.Resolve<UninstallerWindowViewModel>().CurrentViewModel == vm)
                {
                    App.NavigateTo<UninstallProcessViewModel>();
                }
            };
        }
    }
}
