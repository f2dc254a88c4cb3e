/*
 * Code-behind for product selection. On load it takes the ProduktauswahlViewModel from the
 * window's current step and runs the next-dialog check once; the same check reruns whenever a list
 * entry's selection changes. Install and Anpassen both first require CheckNetFrameworkRequirements
 * to pass, and install then disables the step until the subscriber calls the done callback. The
 * all and none buttons delegate to the view model.
 */
using System;
using System.Windows;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.ViewModels;

namespace IxveNor.Setup.Ui.Views.Partial.Schritte
{
    public partial class Produktauswahl
    {
        public ProduktauswahlViewModel ViewModel { get; set; }

        public delegate void ZurueckKlick();
        public event ZurueckKlick ZurueckKlickEvent;

        public delegate void InstallierenKlick(Action done);
        public event InstallierenKlick InstallierenKlickEvent;

        public delegate void AnpassenKlick();
        public event AnpassenKlick AnpassenKlickEvent;

        public Produktauswahl()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
                      {
                          ViewModel = (DataContext as FensterViewModel).AktuellerSetupSchritt as ProduktauswahlViewModel;
                          
                          // Called with a null sender to evaluate the initial selection as soon as
                          // the view model is known; the handler ignores its sender.
                          SlListBox_OnEintragIstAusgewaehltChanged(null);
                      };
        }

        private void ButtonInstallierenKlick(object sender, RoutedEventArgs e)
        {
            // The requirements check runs before the subscriber test, so it happens even when no
            // handler is attached.
            if (ViewModel.CheckNetFrameworkRequirements() && InstallierenKlickEvent != null)
            {
                IsEnabled = false;
                InstallierenKlickEvent(() => IsEnabled = true);
            }
        }

        private void ButtonAnpassenKlick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.CheckNetFrameworkRequirements())
            {
                AnpassenKlickEvent?.Invoke();
            }
        }

        private void SlListBox_OnEintragIstAusgewaehltChanged(object sender)
        {
            // Null-conditional because a selection change can arrive before Loaded has set
            // ViewModel.
            ViewModel?.CheckNaechsterDialogKannGeoeffnetWerden();
        }

        private void ButtonZurueckKlick(object sender, RoutedEventArgs e)
        {
            ZurueckKlickEvent?.Invoke();
        }

        private void ToggleToNoneButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.ToggleAlleProdukteAus();
        }

        private void ToggleToAllButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.ToggleAlleProdukteAn();
        }
    }
}
