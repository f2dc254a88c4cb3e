/*
 * Code-behind for the progress step. On load it takes the InstallationViewModel, fills the slide
 * show with the images the helper returns for the engine's Installationsverlauf, subscribes to
 * InstallationFertig and starts the view model. On completion, the work moves to the UI thread:
 * the images are released, the working directory is reset, and then InstallationFertigEvent is
 * raised. Cancel and the protocol toggle are only forwarded.
 */
using System.Windows;
using System.Windows.Input;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.ViewModels;

namespace IxveNor.Setup.Ui.Views.Partial.Schritte
{
    public partial class Installationsverlauf
    {
        private InstallationViewModel ViewModel { get; set; }

        public delegate void AbbrechenKlick();
        public event AbbrechenKlick AbbrechenKlickEvent;

        public delegate void InstallationFertig();
        public event InstallationFertig InstallationFertigEvent;

        public Installationsverlauf()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
                      {
                          ViewModel = (DataContext as FensterViewModel)?.AktuellerSetupSchritt as InstallationViewModel;

                          if (ViewModel != null)
                          {
                              WerbeSlideShow.Bilder = InstallationsverlaufBilderHelper.HoleInstallationsverlaufBildListeFuerKultur(ViewModel.Engine.Installationsverlauf);
                              ViewModel.InstallationFertig += InstallationFertigHandler;
                              // The subscription is made before Start, so a completion raised
                              // during Start still reaches the handler.
                              ViewModel.Start();
                          }
                      };
        }

        private void ButtonAbbrechenKlick(object sender, RoutedEventArgs e)
        {
            AbbrechenKlickEvent?.Invoke();
        }

        private void InstallationFertigHandler()
        {
            // Any exception, including one from InstallationFertigEvent subscribers, is swallowed
            // here.
            try
            {
                // Dispatcher.Invoke runs the steps synchronously on the control's thread,
                // whichever thread reported completion.
                Dispatcher.Invoke(() =>
                {
                    WerbeSlideShow?.ReleaseImages();
                    Program.SetzeArbeitsverzeichnisZurueck();
                    InstallationFertigEvent?.Invoke();
                });
            }
            catch { }
        }

        private void ProtokollWerbungToggle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.SwitchInstallationsView();
        }
    }
}
