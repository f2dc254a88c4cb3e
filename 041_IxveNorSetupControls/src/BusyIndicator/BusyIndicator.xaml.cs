/*
 * Code-behind that only loads the control's XAML markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxveNor.Setup.Controls.BusyIndicator
{
    public partial class BusyIndicator : UserControl
    {
        public BusyIndicator()
        {
            InitializeComponent();
        }
    }
}
