using System.Windows.Controls;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Lists the installed programs of the chosen installation for selection.
    /// </summary>
    public partial class UninstallProgram : UserControl
    {
        public UninstallProgram()
        {
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is UninstallProgramViewModel vm)
                {
                    await vm.LoadPrograms();
                }
            };
        }
    }
}
