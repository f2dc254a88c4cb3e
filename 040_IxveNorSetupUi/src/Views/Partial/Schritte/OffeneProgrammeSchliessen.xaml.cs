/*
 * Code-behind for the step about closing open programs. It holds no state and only re-raises the
 * Zurück and Weiter clicks as events, leaving what follows each click to the subscribers. With no
 * subscriber, a click does nothing.
 */
using System.Windows;
using IxveNor.Setup.Ui.Controls.Helper;

namespace IxveNor.Setup.Ui.Views.Partial.Schritte
{
    public partial class OffeneProgrammeSchliessen
    {
        public delegate void WeiterKlick();
        public event WeiterKlick WeiterKlickEvent;

        public delegate void ZurueckKlick();
        public event ZurueckKlick ZurueckKlickEvent;

        public OffeneProgrammeSchliessen()
        {
            InitializeComponent();
        }
        
        private void ButtonZurueckKlick(object sender, RoutedEventArgs e)
        {
            ZurueckKlickEvent?.Invoke();
        }

        private void ButtonWeiterKlick(object sender, RoutedEventArgs e)
        {
            WeiterKlickEvent?.Invoke();
        }
    }
}
