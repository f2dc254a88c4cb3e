/*
 * Code-behind for the installation options step that forwards Weiter, Zurück and database-checker
 * clicks as events for the host to act on.
 */
using System;
using System.Windows;

namespace IxveNor.Setup.Ui.Views.Partial.Schritte
{
    public partial class Installationsoptionen
    {
        public delegate void WeiterKlick(Action done);
        public event WeiterKlick WeiterKlickEvent;

        public delegate void ZurueckKlick();
        public event ZurueckKlick ZurueckKlickEvent;

        public delegate void DbCheckerKlick();
        public event DbCheckerKlick DbCheckerKlickEvent;

        public Installationsoptionen()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Public so it can be wired to another control's event; it only re-raises it as
        /// DbCheckerKlickEvent.
        /// </summary>
        public void AnpassenGruppeDBChecker_OnDbCheckerKlickEvent()
        {
            DbCheckerKlickEvent?.Invoke();
        }

        private void ButtonWeiterKlick(object sender, RoutedEventArgs e)
        {
            if(WeiterKlickEvent != null)
            {
                // The step stays disabled until the subscriber calls the passed callback, which
                // blocks repeated clicks meanwhile; if the callback is never called, the step
                // remains disabled.
                IsEnabled = false;
                WeiterKlickEvent(() => IsEnabled = true);
            }
        }

        private void ButtonBackKlick(object sender, RoutedEventArgs e)
        {
            ZurueckKlickEvent?.Invoke();
        }
    }
}
