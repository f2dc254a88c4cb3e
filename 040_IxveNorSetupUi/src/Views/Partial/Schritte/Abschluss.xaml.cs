/*
 * Code-behind for the final setup step. Once loaded, it takes the AbschlussViewModel from the
 * window's FensterViewModel and shows one message area, with a matching translated label for the
 * protocol link: uninstall messages, abort messages, or the component list after a successful
 * install. Close only raises SchliessenKlickEvent for the host, while clicking the protocol text
 * asks the view model to open the protocol.
 */
using System.Windows;
using System.Windows.Input;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.ViewModels;
using static IxveNor.Setup.Ui.Program;

namespace IxveNor.Setup.Ui.Views.Partial.Schritte
{
    public partial class Abschluss
    {
        /// <summary>
        /// Resolved again on every access; it yields null when DataContext is not a
        /// FensterViewModel or the current step is not an AbschlussViewModel.
        /// </summary>
        private AbschlussViewModel AbschlussViewModel => (DataContext as FensterViewModel)?.AktuellerSetupSchritt as AbschlussViewModel;

        public delegate void SchliessenKlick();
        public event SchliessenKlick SchliessenKlickEvent;

        public Abschluss()
        {
            InitializeComponent();

            Loaded += (s, e) =>
                      {
                          // Without a matching view model, no area is switched to visible, so each
                          // keeps the visibility set in XAML.
                          if(AbschlussViewModel != null)
                          {
                              // Uninstall wins over the abort flags, which are only consulted for
                              // an install.
                              if(AbschlussViewModel.IstUninstall)
                              {
                                  DeinstallationMessages.Visibility      = Visibility.Visible;
                                  ProtokollOeffnen.Text = UebersetzungsHelper.Uebersetzung("DeinstallationsprotokollAnzeigen");
                              }
                              else
                              {
                                  // Manual and automatic aborts show the same area and the same
                                  // protocol label.
                                  if(AbschlussViewModel.InstallationManuellAbgebrochen)
                                  {
                                      AbbruchMessages.Visibility             = Visibility.Visible;
                                      ProtokollOeffnen.Text = UebersetzungsHelper.Uebersetzung("ProtokollAnzeigen");
                                  }
                                  else if(AbschlussViewModel.InstallationAutomatischAbgebrochen)
                                  {
                                      AbbruchMessages.Visibility             = Visibility.Visible;
                                      ProtokollOeffnen.Text = UebersetzungsHelper.Uebersetzung("ProtokollAnzeigen");
                                  }
                                  else
                                  {
                                      KomponentenListe.Visibility = Visibility.Visible;
                                      ProtokollOeffnen.Text = UebersetzungsHelper.Uebersetzung("InstallationsprotokollAnzeigen");
                                  }
                              }
                          }
                      };
        }

        private void ButtonSchliessenKlick(object sender, RoutedEventArgs e)
        {
            SchliessenKlickEvent?.Invoke();
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The view model is looked up again here, so it must still resolve when the text is
            // clicked.
            AbschlussViewModel.OeffneInstallationsprotokoll();
        }
    }
}
