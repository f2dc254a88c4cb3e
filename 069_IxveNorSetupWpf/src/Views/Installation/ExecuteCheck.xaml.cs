/*
 * Once loaded, awaits the view model's ExecuteCheck. This view navigates nowhere itself, whatever
 * the check's outcome.
 */
using System.Windows;
using System.Windows.Controls;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation;

/// <summary>
/// Interaktionslogik für ExecuteCheck.xaml
/// </summary>
public partial class ExecuteCheck : UserControl
{
    public ExecuteCheck()
    {
        InitializeComponent();
        Loaded += async (sender, e) =>
        {
            if (DataContext is ExecuteCheckViewModel vm)
            {
                await vm.ExecuteCheck();
            }
        };
    }
}
