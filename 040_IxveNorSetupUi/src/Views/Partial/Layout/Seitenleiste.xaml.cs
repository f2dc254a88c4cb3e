using System.Windows;
using System.Windows.Controls;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.ViewModels;

namespace IxveNor.Setup.Ui.Views.Partial.Layout
{
    public partial class Seitenleiste
    {
        /// <summary>
        /// Layout part; the contact area is built from the window's FensterViewModel once loaded.
        /// </summary>
        public Seitenleiste()
        {
            InitializeComponent();
            Loaded += (sender, args) => Kontaktanzeige.ErzeugeKontakt(DataContext as FensterViewModel);
        }
    }
}
