/*
 * Code-behind for the license terms step; Weiter and Zurück clicks are only re-raised as
 * WeiterKlickEvent and ZurueckKlickEvent, leaving every navigation decision to the subscribers.
 */
using System.Windows;

namespace IxveNor.Setup.Ui.Views.Partial.Schritte
{
    public partial class Lizenzbedingungen
    {
        public delegate void WeiterKlick();
        public event WeiterKlick WeiterKlickEvent;

        public delegate void ZurueckKlick();
        public event ZurueckKlick ZurueckKlickEvent;

        public Lizenzbedingungen()
        {
            InitializeComponent();
        }

        private void ButtonWeiterKlick(object sender, RoutedEventArgs e)
        {
            WeiterKlickEvent?.Invoke();
        }

        private void ButtonBackKlick(object sender, RoutedEventArgs e)
        {
            ZurueckKlickEvent?.Invoke();
        }
    }
}
