/*
 * Drives the main setup window. The constructor picks the first step, either an installation
 * selection or a product selection, from how the engine was started, which installations already
 * exist and whether the launch action is uninstall. Later steps are swapped in through
 * AktuellerSetupSchritt, whose setter forwards each step's AbbrechenMoeglich changes to this
 * window model. The installation selection raises a switch event, and WechsleSuite answers it by
 * finding the chosen installation and opening a product selection for it. The remaining members
 * unpack and run a database checker, run the path check on a background worker with its dialogs
 * sent to the UI thread, and decide whether the SQL Server password must be entered.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper.Setup;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Models.Setup.Kontakt;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;
using IxveNor.Setup.Ui.Views;

namespace IxveNor.Setup.Ui.ViewModels
{
    public class FensterViewModel : ViewModelBase
    {
        #region Private Felder

        /// <summary>
        /// Backing field for the current step. The constructor writes it directly, so the first
        /// step raises no notification and gets no AktuellerSetupSchrittOnPropertyChanged
        /// subscription; only steps assigned through the property setter do.
        /// </summary>
        private ViewModelBase aktuellerSetupSchritt;

        #endregion

        public Fenster View { get; set; }

        /// <summary>
        /// Only set by ZeigeInstallationsauswahl, so it stays null whenever the constructor starts
        /// with a product selection.
        /// </summary>
        public InstallationsauswahlViewModel Installationsauswahl { get; set; }

        public ProduktauswahlViewModel Produktauswahl { get; set; }

        /// <summary>
        /// The branches are checked in this order and the first match wins. An ini-file start
        /// always opens a product selection without an installation, even if installations already
        /// exist. A path-parameter start comes next. After that come existing installations, then
        /// one-time installations during uninstall, and finally a fresh product selection.
        /// </summary>
        public FensterViewModel(Engine engine, Fenster fenster) : base(engine)
        {
            View = fenster;
            if (engine.MitIniDateiEinstellungenGestartet)
            {
                aktuellerSetupSchritt = new ProduktauswahlViewModel(engine, (Installation)null);
            }
            else if (engine.MitInstallationsPfadParamterGestartet)
            {
                // Takes the first installation with a non-empty path equal to the path parameter;
                // if none matches, the product selection receives null, as for a new installation.
                var installation = engine.VorhandeneInstallationen.FirstOrDefault(i => !ComparablePath.IsNullOrEmpty(i.Installationspfad) && i.Installationspfad.IsEqual(engine.InstallationsPfadParamter));
                aktuellerSetupSchritt = new ProduktauswahlViewModel(engine, installation);
            }
            else if (engine.VorhandeneInstallationen.Any())
            {
                // When not uninstalling, the selection is offered only if an existing installation
                // is of the same kind as this setup; otherwise a new installation starts directly.
                if (Engine.LaunchAction != LaunchAction.Uninstall)
                {
                    if (engine.Setupinformationen.IstEinzelInstallation)
                    {
                        // For a single-installation setup, a match needs both the
                        // single-installation flag and the same single-installation name; a null
                        // list counts as no match because of the ?? false.
                        if (engine.VorhandeneInstallationen?.Exists(x => x.IstEinzelInstallation && x.EinzelInstallationsName == engine.Setupinformationen.EinzelInstallationsName) ?? false)
                        {
                            ZeigeInstallationsauswahl(engine);
                        }
                        else
                        {
                            aktuellerSetupSchritt = new ProduktauswahlViewModel(engine, (Installation)null);
                        }
                    }
                    else
                    {
                        // For a suite setup, any existing installation that is not a single
                        // installation is enough to show the selection.
                        if (engine.VorhandeneInstallationen?.Exists(x => x.IstEinzelInstallation == false) ?? false)
                        {
                            ZeigeInstallationsauswahl(engine);
                        }
                        else
                        {
                            aktuellerSetupSchritt = new ProduktauswahlViewModel(engine, (Installation)null);
                        }
                    }
                }
                else
                {
                    // During uninstall with existing installations the selection is always shown,
                    // so the user can choose what to remove.
                    ZeigeInstallationsauswahl(engine);
                }
            }
            else if(engine.VorhandeneEinmaligeInstallationen.Any() && Engine.LaunchAction == LaunchAction.Uninstall)
            {
                ZeigeInstallationsauswahl(engine);
            }
            else
            {
                aktuellerSetupSchritt = new ProduktauswahlViewModel(engine, (Installation)null);
            }

            // The localization dictionary is a shared instance; on a culture change Warntext is
            // re-raised so the view reads the newly translated template.
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
                                                                                       {
                                                                                           if (args.PropertyName == "Culture")
                                                                                           {
                                                                                               SetPropertyChanged(nameof(Warntext));
                                                                                           }
                                                                                       };
        }

        /// <summary>
        /// Creates the selection view model, keeps it in Installationsauswahl, subscribes
        /// WechsleSuite to its switch event and makes it the current step without going through the
        /// setter.
        /// </summary>
        private void ZeigeInstallationsauswahl(Engine engine)
        {
            Installationsauswahl = new InstallationsauswahlViewModel(engine);
            Installationsauswahl.WechsleSuiteEvent += WechsleSuite;
            aktuellerSetupSchritt = Installationsauswahl;
        }

        public Kontakt Kontaktanzeige => Engine?.Setupinformationen?.Sprachversion?.KontaktLeiste;

        public string Versionsnummer => Engine?.Setupinformationen?.Version.ToShortString();

        /// <summary>
        /// Comparing with true turns a missing Setupinformationen into false instead of null.
        /// </summary>
        public bool BuildNummerAnzeigen => Engine?.Setupinformationen?.BuildnummerAnzeige == true;

        public string Sprachversion => Engine?.Setupinformationen?.Sprachversion?.Kuerzel;

        /// <summary>
        /// Komponenentenversion
        /// </summary>
        public string Buildnummer => Engine?.Setupinformationen?.Version.Revision.ToString();

        /// <summary>
        /// Replacing the step disposes the outgoing step only when it is an
        /// OffeneProgrammeSchliessenViewModel. It also subscribes to the new step's property
        /// changes and then notifies the view.
        /// </summary>
        public ViewModelBase AktuellerSetupSchritt
        {
            get => aktuellerSetupSchritt;
            set
            {
                if (aktuellerSetupSchritt is OffeneProgrammeSchliessenViewModel vm)
                {
                    vm.Dispose();
                }
                aktuellerSetupSchritt = value;
                // Goes through the getter, so the assigned value must not be null or this line
                // throws after the field was already changed.
                AktuellerSetupSchritt.PropertyChanged += AktuellerSetupSchrittOnPropertyChanged;
                SetPropertyChanged(nameof(AktuellerSetupSchritt));
            }
        }

        #region Ueberschriften

        /// <summary>
        /// The translated template is filled with the minimum version text as argument {0}; when no
        /// translation is returned, the text is empty rather than null.
        /// </summary>
        public string Warntext
        {
            get
            {
                string mindestVersionText = Engine.Setupinformationen.MindestVersionText;
                string text = UebersetzungsHelper.Uebersetzung("AuswahlUntertitelMindestVersionNichtErfuellt", false);
                if (text != null)
                {
                    return string.Format(text, mindestVersionText);
                }
                return string.Empty;
            }
        }

        #endregion

        #region DbChecker

        /// <summary>
        /// Startet den Datenbankprüfer, falls vorhanden
        /// </summary>
        public void StarteDbChecker()
        {
            // The cast gives null when the current step is not the installation options, and then
            // the start flag is left alone.
            var optionenViewModel = AktuellerSetupSchritt as InstallationsoptionenViewModel;
            try
            {
                if (optionenViewModel != null)
                {
                    // Blocks the options step from starting the checker again while it runs; the
                    // finally block sets the flag back even after an exception.
                    optionenViewModel.DbCheckerDarfStarten = false;
                }
                // Each unpack call blocks until the engine replies with a path. A failure yields
                // an empty path, which the check below catches.
                var standardXmlPfad = EntpackeDatei(Engine, EngineAktionen.EntpackeStandardXml, "StandardXml");
                var dbCheckerPfad = EntpackeDatei(Engine, EngineAktionen.EntpackeDbChecker, "Db-Checker");
                // Both files are needed; if either could not be unpacked, nothing is moved,
                // started or deleted.
                if (!ComparablePath.IsNullOrEmpty(standardXmlPfad) && !ComparablePath.IsNullOrEmpty(dbCheckerPfad))
                {
                    var verzeichnis = dbCheckerPfad?.GetDirectoryName();
                    var daten = verzeichnis?.Combine("daten");
                    var unterverzeichnis = daten?.Combine("update");
                    Engine.Methoden.FileSystem.DirectoryCreate(unterverzeichnis, false, null);
                    var neuerVorgabePfad = unterverzeichnis?.Combine(standardXmlPfad?.GetFileName());
                    Engine.Methoden.FileSystem.Move(standardXmlPfad, neuerVorgabePfad, Engine.Methoden.Logging.Exception);
                    var startInfo = new ProcessStartInfo(dbCheckerPfad?.NormalizedPath)
                                                         {
                                                             WorkingDirectory = verzeichnis?.NormalizedPath
                                                         };
                    // The checker process runs on a worker thread. The loop below pumps Windows
                    // Forms messages every millisecond, so the window keeps repainting while this
                    // method still returns only after the process call has finished.
                    var p = new BackgroundWorker();
                    p.DoWork += (sender, args) =>
                                {
                                    try
                                    {
                                        Engine.Methoden.StarteUndLoggeProzess(startInfo, Engine.Methoden.Logging.Exception);
                                    }
                                    catch (Exception e)
                                    {
                                        Engine.Methoden.Logging.Exception("Fehler beim Anzeigen des DBCheckers", e);
                                    }
                                };
                    p.RunWorkerAsync();
                    while (p.IsBusy)
                    {
                        Thread.Sleep(1);
                        System.Windows.Forms.Application.DoEvents();
                    }
                    
                    // Wenn die Zwischendatei vom DBChecker nicht gelöscht wird.. egal.. aufräumen
                    Engine.Methoden.FileSystem.Delete(dbCheckerPfad, Engine.Methoden.Logging.Exception, null);
                    // Removes the unpacked checker executable and then the whole daten directory,
                    // including the moved XML, after the worker is no longer busy.
                    Engine.Methoden.FileSystem.DirectoryDelete(daten, Engine.Methoden.Logging.Exception);
                }
            }
            catch (Exception e)
            {
                // Any error is logged and not rethrown, so callers never see an exception from
                // this method.
                Engine.Methoden.Logging.Exception($"Fehler beim Starten des DB-Checkers: {e.Message}", e);
            }
            finally
            {
                if (optionenViewModel != null)
                {
                    optionenViewModel.DbCheckerDarfStarten = true;
                }
            }
        }

        /// <summary>
        /// Entpackt die Datei in den Temppfad. Um sie dort später wieder rauszuholen
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="aktion"></param>
        /// <param name="id"></param>
        private ComparablePath EntpackeDatei(Engine engine, EngineAktionen aktion, string id)
        {
            // An empty path means that no reply has arrived yet; the engine callback replaces it,
            // and the wait below polls for that.
            ComparablePath pfad = new ComparablePath(string.Empty);
            engine.Methoden.Logging.Log($"Entpacke {id}");
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += (sender, args) =>
                                       {
                                           try
                                           {
                                               // The action name is the message and id is its
                                               // argument; the reply is converted to a string path
                                               // inside the callback.
                                               engine.SendMessage(aktion.ToString(), id, r => pfad = new ComparablePath(r.ToString()));
                                               // Waits until the callback has set a non-empty path.
                                               // If SendMessage throws, the wait is skipped and the
                                               // empty path is returned.
                                               engine.Methoden.WaitUntil(() => !ComparablePath.IsNullOrEmpty(pfad));
                                           }
                                           catch (Exception e)
                                           {
                                               engine.Methoden.Logging.Exception("Fehler beim Entpacken", e);
                                           }
                                       };
            backgroundWorker.RunWorkerAsync();
            // Same message-pumping wait as in StarteDbChecker, keeping the UI responsive while the
            // caller still gets a synchronous result.
            while (backgroundWorker.IsBusy)
            {
                Thread.Sleep(1);
                System.Windows.Forms.Application.DoEvents();
            }
            engine.Methoden.Logging.Log($"Datei wurde nach {pfad} entpackt");
            return pfad;
        }

        #endregion

        /// <summary>
        /// Prüft ob die Pfade überschrieben werden müssen
        /// </summary>
        /// <param name="uiThreadDispatcher"></param>
        /// <param name="done"></param>
        public void CheckPfadeAsync(Dispatcher uiThreadDispatcher, Action<bool> done)
        {
            // Returns at once; the outcome arrives later through done, which is called from the
            // worker's completion handler or with false if the setup here throws. The wait cursor
            // is set until one of those runs.
            try
            {
                Engine.Methoden.Logging.Log("Beginne Pfadprüfung..");
                Mouse.OverrideCursor = Cursors.Wait;
                var backgroundWorker = new BackgroundWorker();
                Engine.Methoden.BackgroundWorker.DoWork(backgroundWorker, (sender, args) =>
                                                                          {
                                                                              // PfadCheckHelper gets two callbacks, one to show a
                                                                              // message box and one to pick a new temp path; its
                                                                              // bool result becomes the worker result passed to
                                                                              // done.
                                                                              args.Result = PfadCheckHelper.CheckPfade(Engine, (messageBoxText, caption, button, icon) =>
                                                                                                                                 {
                                                                                                                                     try
                                                                                                                                     {
                                                                                                                                         var result = System.Windows.Forms.DialogResult.None;
                                                                                                                                         // Invoke blocks the worker thread until the dialog
                                                                                                                                         // on the UI thread closes, so the answer is ready
                                                                                                                                         // when it is returned.
                                                                                                                                         uiThreadDispatcher.Invoke(() =>
                                                                                                                                                                   {
                                                                                                                                                                       result = Engine.Methoden.ShowDialog(messageBoxText, caption, button, icon);
                                                                                                                                                                   });
                                                                                                                                         return result;
                                                                                                                                     }
                                                                                                                                     catch
                                                                                                                                     {
                                                                                                                                         // UI wurde zwischenzeitlich geschlossen
                                                                                                                                         return System.Windows.Forms.DialogResult.None;
                                                                                                                                     }
                                                                                                                                 },
                                                                                                                          () =>
                                                                                                                          {
                                                                                                                              // Asks the user for a folder on the UI thread, then
                                                                                                                              // tells the engine to use it as the new temp path
                                                                                                                              // before returning it to the path check.
                                                                                                                              var pfad = FileBrowserDialog(uiThreadDispatcher);
                                                                                                                              Engine.Methoden.Logging.Log($"Neuer Temp-Pfad:{pfad}");
                                                                                                                              Engine.SendMessage("SetzeTemppfadNeu", pfad);
                                                                                                                              return pfad;
                                                                                                                          });
                                                                          });
                Engine.Methoden.BackgroundWorker.RunComplete(backgroundWorker, (sender, args) =>
                                                                               {
                                                                                   // UI wurde zwischenzeitlich geschlossen
                                                                                   try
                                                                                   {
                                                                                       // Resetting the cursor can throw if the window has
                                                                                       // already closed; that is ignored so that done is
                                                                                       // still reached.
                                                                                       Mouse.OverrideCursor = null;
                                                                                   }
                                                                                   catch
                                                                                   {
                                                                                       //Ignoriere exceptions
                                                                                   }
                                                                                   done((bool)args.Result);
                                                                               });
                Engine.Methoden.BackgroundWorker.RunAsync(backgroundWorker);
            }
            catch
            {
                try
                {
                    Mouse.OverrideCursor = null;
                }
                catch
                {
                    //Ignoriere exceptions
                }

                // A failure while preparing or starting the worker is reported as a failed check.
                done(false);
            }
        }

        /// <summary>
        /// Starts with the current temp path, so a cancelled dialog returns that path unchanged and
        /// only OK replaces it with the chosen folder.
        /// </summary>
        public ComparablePath FileBrowserDialog(Dispatcher uiThreadDispatcher)
        {
            ComparablePath result = Engine.Methoden.FileSystem.TempPath();
            // Invoke runs the dialog on the UI thread and waits for it, so result has its final
            // value at the return below.
            uiThreadDispatcher.Invoke(() =>
                                      {
                                          var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
                                                                    {
                                                                        Description = UebersetzungsHelper.Uebersetzung("HinweisAuswahlNeuesTempVerzeichnis", false)
                                                                    };
                                          if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                          {
                                              result = new ComparablePath(folderBrowserDialog.SelectedPath);
                                          }
                                      });
            return result;
        }

        /// <summary>
        /// True only when database settings exist, the first package or feature with database
        /// settings is planned for install and not yet installed, and the default password fails
        /// the policy. For example, an update of an installed package gives false even with a weak
        /// password.
        /// </summary>
        public bool SollZuSqlServerPasswortEingabeGewechseltWerden()
        {
            if (Engine.Setupinformationen.DatenbankEinstellungen != null)
            {
                // Only the first package or feature carrying database settings is checked; any
                // later ones are ignored.
                var packageOderFeature = PackageHelper.AllePackagesUndFeatures(Engine.Packages).FirstOrDefault(x => x.DatenbankEinstellungen != null);
                bool neuInstallation = packageOderFeature != null && packageOderFeature.GeplanterStatus == GeplanterStatus.Installieren && packageOderFeature.AktuellerStatus != AktuellerStatus.Installiert;
                string sqlServerPasswort = Engine.Setupinformationen.DatenbankEinstellungen.StandardPasswort;
                return neuInstallation && !SqlHelper.PasswortEntsprichtRichtlinien(SqlHelper.ValidatePassword(Engine, sqlServerPasswort));
            }
            return false;
        }

        /// <summary>
        /// Die Aktualisierung vom aktuellen Setupschritt ist hier einfacher als im xaml.
        /// Grund hierfür ist, dass wenn die Installationsoptionen durch die Produktauswahl übersteuert werden, 
        /// die Liste der Pakete und Features in der Produktauswahl verkleinert werden kann. 
        /// Diese Verkleinerung bleibt im xaml aber unbeachtet.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="propertyChangedEventArgs"></param>
        private void AktuellerSetupSchrittOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only AbbrechenMoeglich is forwarded from the step to the window; all other step
            // properties are ignored here.
            if (propertyChangedEventArgs.PropertyName == nameof(AbbrechenMoeglich))
            {
                if (sender is ViewModelBase vm)
                {
                    AbbrechenMoeglich = vm.AbbrechenMoeglich;
                }
            }
        }

        /// <summary>
        /// Handler for the selection's switch event. It looks for the installation first by
        /// instance number and path, then by one-time installation instance number, and finally by
        /// path alone.
        /// </summary>
        private void WechsleSuite(ComparablePath instanzInstallationsPfad = null, string instanznummer = null)
        {
            // Exact match: same instance number and a non-empty path equal to the given path.
            // One-time installations are matched by instance number only.
            var installation = Engine.VorhandeneInstallationen.FirstOrDefault(x => x.Instanznummer == instanznummer && !ComparablePath.IsNullOrEmpty(x.Installationspfad) && x.Installationspfad.IsEqual(instanzInstallationsPfad));
            var einmaligeInstallation = Engine.VorhandeneEinmaligeInstallationen.FirstOrDefault(x => x.Instanznummer == instanznummer);
            // Einmalige Installation hat keinen InstallationsPfad gesetzt, deshalb erst hier checken
            if (installation == null && einmaligeInstallation == null)
            {
                // Fallback by path alone, ignoring the instance number; if that also fails, the
                // current step stays as it is.
                installation = Engine.VorhandeneInstallationen.FirstOrDefault(x => !ComparablePath.IsNullOrEmpty(x.Installationspfad) && x.Installationspfad.IsEqual(instanzInstallationsPfad));
                if (installation == null)
                {
                    return;
                }
            }
            // During uninstall, a match found only among one-time installations opens the product
            // selection for that one-time installation.
            if (Engine.LaunchAction == LaunchAction.Uninstall && installation == null)
            {
                AktuellerSetupSchritt = new ProduktauswahlViewModel(Engine, einmaligeInstallation);
                return;
            }
            // When not uninstalling and only a one-time installation matched, installation is null
            // here, so the product selection receives null.
            AktuellerSetupSchritt = new ProduktauswahlViewModel(Engine, installation);
        }
    }
}
