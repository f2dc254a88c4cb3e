/*
 * Code-behind of the update variant of the setup type view: it logs its opening at debug level,
 * then loads its XAML-defined content.
 */
using System.Windows.Controls;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    /// <summary>
    /// Interaktionslogik für SetupTypeUpdate.xaml
    /// </summary>
    public partial class SetupTypeUpdate : UserControl
    {
        public SetupTypeUpdate()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(SetupTypeUpdate));
            InitializeComponent();
        }
    }
}
