using System.Windows.Controls;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Lists the installations; choosing one goes on to its programs.
    /// </summary>
    public partial class UninstallInstance : UserControl
    {
        public UninstallInstance()
        {
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is UninstallInstanceViewModel vm)
                {
                    await vm.LoadInstallations();
                }
            };
        }
    }
}
