/*
 * Code-behind of the setup type view: it logs its opening at debug level, then loads the content
 * defined in its XAML.
 */
using System.Windows.Controls;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    /// <summary>
    /// Interaktionslogik für SetupType.xaml
    /// </summary>
    public partial class SetupType : UserControl
    {
        public SetupType()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(SetupType));
            InitializeComponent();
        }
    }
}
