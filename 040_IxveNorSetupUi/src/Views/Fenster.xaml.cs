/*
 * Code-behind of the main setup window, which steps the user through these stages: installation
 * choice, product selection, options, licence terms, database password, closing open programs,
 * installation progress and the final page. Its FensterViewModel is the DataContext. Whenever that
 * model's AktuellerSetupSchritt changes, ZeigeSetupSchritt builds the matching view and wires the
 * view's button events to the handlers here. The handlers choose the next step by assigning a new
 * or remembered step model to AktuellerSetupSchritt, so navigation cycles through view event,
 * handler, property change and new view. The window model's Produktauswahl keeps the product step
 * for back navigation, and several close paths end the Engine.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;
using IxveNor.Setup.Ui.ViewModels;
using IxveNor.Setup.Ui.Views.Partial.Schritte;
using static IxveNor.Setup.Ui.Views.Partial.Schritte.DatenbankPasswortAendern;

namespace IxveNor.Setup.Ui.Views
{
    /// <summary>
    /// Interaktionslogik für Fenster.xaml
    /// </summary>
    public partial class Fenster
    {
        /// <summary>
        /// Null if DataContext is ever something other than a FensterViewModel; the handlers below
        /// assume it is set.
        /// </summary>
        public FensterViewModel FensterViewModel => DataContext as FensterViewModel;

        public Fenster(Engine engine)
        {
            InitializeComponent();
            // The DataContext must be set before subscribing, because FensterViewModel reads it.
            DataContext = new FensterViewModel(engine, this);

            // Each new step gets its view; the first one is shown right away.
            FensterViewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(FensterViewModel.AktuellerSetupSchritt))
                {
                    ZeigeSetupSchritt();
                }
            };
            ZeigeSetupSchritt();

            Loaded += LoadedEvent;
        }

        /// <summary>
        /// Builds the view of the current setup step and joins its events to the handlers below
        /// before it is loaded (the progress view starts the installation on Loaded). The view
        /// inherits the window's FensterViewModel as DataContext.
        /// </summary>
        private void ZeigeSetupSchritt()
        {
            // A step model type not listed here, or null, leaves the previous view in place. A
            // fresh view is created on every change, also when going back to a remembered step
            // model.
            switch (FensterViewModel.AktuellerSetupSchritt)
            {
                case InstallationsauswahlViewModel _:
                    var installationsauswahl = new Installationsauswahl();
                    installationsauswahl.NeueSuiteKlickEvent += SuitenViewNeueSuiteKlickEvent;
                    SetupSchritt.Content = installationsauswahl;
                    break;
                case ProduktauswahlViewModel _:
                    var produktauswahl = new Produktauswahl();
                    produktauswahl.InstallierenKlickEvent += Produktauswahl_OnInstallierenKlickEvent;
                    produktauswahl.AnpassenKlickEvent += Produktauswahl_OnAnpassenKlickEvent;
                    produktauswahl.ZurueckKlickEvent += Produktauswahl_OnZurueckKlickEvent;
                    SetupSchritt.Content = produktauswahl;
                    break;
                case InstallationsoptionenViewModel _:
                    var installationsoptionen = new Installationsoptionen();
                    installationsoptionen.WeiterKlickEvent += InstallationsoptionenView_OnWeiterKlickEvent;
                    installationsoptionen.ZurueckKlickEvent += InstallationsoptionenView_OnZurueckKlickEvent;
                    installationsoptionen.DbCheckerKlickEvent += InstallationsoptionenView_OnDbCheckerKlickEvent;
                    SetupSchritt.Content = installationsoptionen;
                    break;
                case LizenzbedingungenViewModel _:
                    var lizenzbedingungen = new Lizenzbedingungen();
                    lizenzbedingungen.WeiterKlickEvent += Lizenzbedingungen_OnWeiterKlickEvent;
                    lizenzbedingungen.ZurueckKlickEvent += Lizenzbedingungen_OnZurueckKlickEvent;
                    SetupSchritt.Content = lizenzbedingungen;
                    break;
                case DatenbankPasswortAendernViewModel _:
                    var datenbankPasswortAendern = new DatenbankPasswortAendern();
                    datenbankPasswortAendern.WeiterKlickEvent += DatenbankPasswortAendern_OnWeiterKlickEvent;
                    datenbankPasswortAendern.ZurueckKlickEvent += DatenbankPasswortAendern_OnZurueckKlickEvent;
                    SetupSchritt.Content = datenbankPasswortAendern;
                    break;
                case OffeneProgrammeSchliessenViewModel _:
                    var offeneProgrammeSchliessen = new OffeneProgrammeSchliessen();
                    offeneProgrammeSchliessen.WeiterKlickEvent += OffeneProgrammeSchliessen_OnWeiterKlickEvent;
                    offeneProgrammeSchliessen.ZurueckKlickEvent += OffeneProgrammeSchliessen_OnZurueckKlickEvent;
                    SetupSchritt.Content = offeneProgrammeSchliessen;
                    break;
                case InstallationViewModel _:
                    var installationsverlauf = new Installationsverlauf();
                    installationsverlauf.AbbrechenKlickEvent += Installationsverlauf_OnAbbrechenKlickEvent;
                    installationsverlauf.InstallationFertigEvent += Installationsverlauf_OnInstallationFertigEvent;
                    SetupSchritt.Content = installationsverlauf;
                    break;
                case AbschlussViewModel _:
                    var abschluss = new Abschluss();
                    abschluss.SchliessenKlickEvent += FertigView_OnSchliessenKlickEvent;
                    SetupSchritt.Content = abschluss;
                    break;
            }
        }

        /// <summary>
        /// WPF allows OverrideMetadata only once per type, so a later Loaded, or an earlier
        /// override elsewhere, throws; the catch keeps that from reaching the window.
        /// Int32.MaxValue milliseconds is about 24.8 days.
        /// </summary>
        private void LoadedEvent(object sender, RoutedEventArgs loaded)
        {
            try
            {
                // disable tooltips hiding after some time
                ToolTipService.ShowDurationProperty.OverrideMetadata(
                    typeof(DependencyObject), new FrameworkPropertyMetadata(Int32.MaxValue));
            }
            catch
            {
                // ignored
            }
        }


        /// <summary>
        /// DragMove throws when the left mouse button is no longer pressed; the exception is
        /// ignored so the drag attempt cannot end the UI.
        /// </summary>
        private void Fenster_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception)
            {
               // ignored
            }
        }

        /// <summary>
        /// While the installation step is shown and the launch action is not Uninstall, closing
        /// only asks for confirmation and does not end the Engine here. In every other case the
        /// Engine is ended at once.
        /// </summary>
        private void SchliessenButtonKlickHandler(object sender, RoutedEventArgs e)
        {
            if (FensterViewModel.AktuellerSetupSchritt is InstallationViewModel installation && installation.Engine.LaunchAction != LaunchAction.Uninstall)
            {
                AbbruchDerInstallation(installation);
                return;
            }

            FensterViewModel.Engine.EndEngine();
        }

        /// <summary>
        /// Asks whether to cancel, naming the current action. A Yes only sets flags on the window
        /// model and the current step model; code that reads those flags does the actual stop. Any
        /// exception, including one from the dialog, is swallowed.
        /// </summary>
        private void AbbruchDerInstallation(InstallationViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            try
            {
                var msg = UebersetzungsHelper.Uebersetzung("AbbruchMessageBox");
                var action = string.Empty;
                // Aktualisieren reuses the Installation text; an unlisted action leaves the
                // placeholder empty.
                switch (viewModel.Engine.AktuelleSetupAktion)
                {
                    case SetupAktion.Installieren:
                        action = UebersetzungsHelper.Uebersetzung("Installation");
                        break;
                    case SetupAktion.Deinstallieren:
                        action = UebersetzungsHelper.Uebersetzung("Deinstallation");
                        break;
                    case SetupAktion.Reparieren:
                        action = UebersetzungsHelper.Uebersetzung("Reparatur");
                        break;
                    case SetupAktion.Aktualisieren:
                        action = UebersetzungsHelper.Uebersetzung("Installation");
                        break;
                    default: 
                        break;
                }

                // Set while the dialog is open so the step model knows an answer is pending.
                viewModel.WarteAufAuswertungDesDialogs = true;

                // If the AbbruchMessageBox translation is null, the format "{0}" shows only the
                // action word; for example, a null message during Reparieren shows just the
                // Reparatur text.
                var result = viewModel.Engine.Methoden.ShowDialog(string.Format(msg ?? "{0}", action), UebersetzungsHelper.Uebersetzung("AbbrechenButton") + "?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

                viewModel.WarteAufAuswertungDesDialogs = false;

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // Marks the cancel as manual rather than automatic and blocks further cancel
                    // requests.
                    FensterViewModel.InstallationManuellAbgebrochen = true;
                    FensterViewModel.InstallationAutomatischAbgebrochen = false;
                    FensterViewModel.AbbrechenMoeglich = false;
                    if (FensterViewModel.AktuellerSetupSchritt != null)
                    {
                        FensterViewModel.AktuellerSetupSchritt.InstallationManuellAbgebrochen = true;
                        FensterViewModel.AktuellerSetupSchritt.InstallationAutomatischAbgebrochen = false;
                        FensterViewModel.AktuellerSetupSchritt.AbbrechenMoeglich = false;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #region Suite Ansicht

        public void SuitenViewNeueSuiteKlickEvent()
        {
            // The cast picks the constructor overload that takes an Installation, passing null for
            // it.
            FensterViewModel.AktuellerSetupSchritt = new ProduktauswahlViewModel(FensterViewModel.Engine ,(Share.Models.Packages.Instanzen.Installation)null);
        }
        #endregion

        #region Produktauswahl

        /// <summary>
        /// Install without customizing. On uninstall, the options and licence steps are skipped.
        /// Otherwise the options flag is cleared so Zurück on the licence page returns to product
        /// selection, the product step is remembered, and the same path check as Weiter on the
        /// options page runs.
        /// </summary>
        public void Produktauswahl_OnInstallierenKlickEvent(Action done)
        {
            if (FensterViewModel.Engine.LaunchAction == LaunchAction.Uninstall)
            {
                GeheZurInstallationOderOffenenProzessen();
                return;
            }

            if (FensterViewModel.Engine.Installationsoptionen != null)
            {
                FensterViewModel.Engine.Installationsoptionen.WarAufInstallationsoptionenBildschirm = false;
            }

            FensterViewModel.Produktauswahl = FensterViewModel.AktuellerSetupSchritt as ProduktauswahlViewModel;

            InstallationsoptionenView_OnWeiterKlickEvent(done);
        }

        public void Produktauswahl_OnZurueckKlickEvent()
        {
            FensterViewModel.AktuellerSetupSchritt = FensterViewModel.Installationsauswahl;
        }

        /// <summary>
        /// Remembers the product step so Zurück from options returns to that same model.
        /// </summary>
        public void Produktauswahl_OnAnpassenKlickEvent()
        {
            FensterViewModel.Produktauswahl = FensterViewModel.AktuellerSetupSchritt as ProduktauswahlViewModel;
            FensterViewModel.AktuellerSetupSchritt = new InstallationsoptionenViewModel(FensterViewModel.Engine);
        }
        #endregion

        #region Installationsoptionen

        /// <summary>
        /// If the user wants to choose the temp folder, a folder dialog on this window's dispatcher
        /// sets a new temp path, which is logged and sent to the Engine as SetzeTemppfadNeu. The
        /// paths are then checked asynchronously. The callback always calls done first and moves on
        /// to the licence step only when the check passed; otherwise the current step stays.
        /// </summary>
        private void InstallationsoptionenView_OnWeiterKlickEvent(Action done)
        {
            FensterViewModel.Engine.Methoden.Logging.Log("Gehe zu Installation");

            if (FensterViewModel.Engine.UserSelectTempPath)
            {
                FensterViewModel.Engine.Methoden.Logging.Log("Nutzer möchte temporären Pfad auswählen");
                FensterViewModel.Engine.Methoden.FileSystem.LegeNeuenTemppfadFest(() => FensterViewModel.FileBrowserDialog(Dispatcher),
                    FensterViewModel.Engine.Methoden.Logging.Log,
                    FensterViewModel.Engine.Methoden.Logging.Exception);

                FensterViewModel.Engine.Methoden.Logging.Log("Neuer Temp-Pfad:" + FensterViewModel.Engine.Methoden.FileSystem.TempPath());
                FensterViewModel.Engine.SendMessage("SetzeTemppfadNeu", FensterViewModel.Engine.Methoden.FileSystem.TempPath());
            }
            FensterViewModel.CheckPfadeAsync(Dispatcher, (pfadOk) =>
            {                
                done();
                if (pfadOk)
                {
                    FensterViewModel.AktuellerSetupSchritt = new LizenzbedingungenViewModel(FensterViewModel.Engine);
                }
            });
        }

        public void InstallationsoptionenView_OnZurueckKlickEvent()
        {
            FensterViewModel.AktuellerSetupSchritt = FensterViewModel.Produktauswahl;
        }
        #endregion

        public void InstallationsoptionenView_OnDbCheckerKlickEvent()
        {
            FensterViewModel.StarteDbChecker();
        }

        #region Lizenzbedingungen

        /// <summary>
        /// Goes to the database password step when the window model asks for it, otherwise on to
        /// installation or the open-programs step.
        /// </summary>
        public void Lizenzbedingungen_OnWeiterKlickEvent()
        {
            if (FensterViewModel.SollZuSqlServerPasswortEingabeGewechseltWerden())
            {
                FensterViewModel.AktuellerSetupSchritt = new DatenbankPasswortAendernViewModel(FensterViewModel.Engine);
            }
            else
            {
                GeheZurInstallationOderOffenenProzessen();
            }
        }

        /// <summary>
        /// Returns to options only when the user actually came through that screen, building a new
        /// options model; otherwise it returns to the remembered product step.
        /// </summary>
        public void Lizenzbedingungen_OnZurueckKlickEvent()
        {
            if (FensterViewModel.Engine.Installationsoptionen != null && FensterViewModel.Engine.Installationsoptionen.WarAufInstallationsoptionenBildschirm)
            {
                FensterViewModel.AktuellerSetupSchritt = new InstallationsoptionenViewModel(FensterViewModel.Engine);
            }
            else
            {
                FensterViewModel.AktuellerSetupSchritt = FensterViewModel.Produktauswahl;
            }
        }
        #endregion

        #region Datenbank Passwortänderung

        /// <summary>
        /// Stores the password the user typed in the setup information before continuing.
        /// </summary>
        private void DatenbankPasswortAendern_OnWeiterKlickEvent(object sender, PasswortAendernEventArgs args)
        {
            FensterViewModel.Engine.Setupinformationen.DatenbankEinstellungen.GeaendertesSqlPasswortVomNutzer = args.NeuesPasswort;

            GeheZurInstallationOderOffenenProzessen();
        }

        /// <summary>
        /// Also called from Program for automatic installations. When OffeneProzessePruefen is
        /// false, the check is skipped and the empty list leads straight to installation. Any name
        /// in the list sends the user to the close-programs step instead.
        /// </summary>
        public void GeheZurInstallationOderOffenenProzessen()
        {
            var programmeMitOffenerInstanz = FensterViewModel.Engine.Setupinformationen.OffeneProzessePruefen
                ? AlleProgrammeGeschlossen()
                : new System.Collections.Generic.List<string>();

            if (!programmeMitOffenerInstanz.Any())
            {
                FensterViewModel.AktuellerSetupSchritt = new InstallationViewModel(FensterViewModel, Dispatcher);
            }
            else
            {
                FensterViewModel.AktuellerSetupSchritt = new OffeneProgrammeSchliessenViewModel(FensterViewModel.Engine, programmeMitOffenerInstanz);
            }
        }

        public void DatenbankPasswortAendern_OnZurueckKlickEvent()
        {
            FensterViewModel.AktuellerSetupSchritt = new LizenzbedingungenViewModel(FensterViewModel.Engine);
        }
        #endregion

        #region Programme schliessen
        /// <summary>
        /// Returns the packages to install that still have open processes, judged with the install
        /// and AppData paths; an empty list means none were found.
        /// </summary>
        private System.Collections.Generic.List<string> AlleProgrammeGeschlossen()
        {
            var programmeMitOffeneInstanz = OffeneProcessErkennungsHelper.HoleListeOffenerProcesseVonZuInstallierendenProgramme(FensterViewModel.Engine.Packages, FensterViewModel.Engine.Installationsoptionen.Installationspfad, FensterViewModel.Engine.Installationsoptionen.AppDataPfad);
            return programmeMitOffeneInstanz;
        }

        /// <summary>
        /// Continues to installation without checking for open processes again.
        /// </summary>
        public void OffeneProgrammeSchliessen_OnWeiterKlickEvent()
        {
            FensterViewModel.AktuellerSetupSchritt = new InstallationViewModel(FensterViewModel, Dispatcher);

        }
        public void OffeneProgrammeSchliessen_OnZurueckKlickEvent()
        {
            // Goes back to the remembered product step, not to the licence step.
            FensterViewModel.AktuellerSetupSchritt = FensterViewModel.Produktauswahl;
        }
        #endregion

        public void Installationsverlauf_OnAbbrechenKlickEvent()
        {
            AbbruchDerInstallation(FensterViewModel.AktuellerSetupSchritt as InstallationViewModel);
        }

        /// <summary>
        /// Reads the abort flags from the installation step before the final page replaces it and
        /// receives them. Cancelling is allowed again. With the silent start parameter, the Engine
        /// is ended right away instead of waiting for the user.
        /// </summary>
        public void Installationsverlauf_OnInstallationFertigEvent()
        {
            FensterViewModel.AbbrechenMoeglich = true;

            var automatischerAbbruch = false;
            var manuellerAbbruch = false;

            var aktuellerSetupViewModel = FensterViewModel.AktuellerSetupSchritt as InstallationViewModel;

            if (aktuellerSetupViewModel != null)
            {
                automatischerAbbruch = aktuellerSetupViewModel.InstallationAutomatischAbgebrochen;
                manuellerAbbruch = aktuellerSetupViewModel.InstallationManuellAbgebrochen;
            }

            FensterViewModel.AktuellerSetupSchritt = new AbschlussViewModel(FensterViewModel.Engine, manuellerAbbruch, automatischerAbbruch);

            if (FensterViewModel.Engine.MitSilentParamaterGestartet)
            {
                FensterViewModel.Engine.EndEngine();
            }
        }

        /// <summary>
        /// The final page's close button ends the Engine directly.
        /// </summary>
        public void FertigView_OnSchliessenKlickEvent()
        {
            FensterViewModel.Engine.EndEngine();
        }
    }
}
