/*
 * Drives the install or uninstall progress screen: it holds the progress-bar value and maximum, a
 * log collection that WPF bindings can reach from other threads, and a toggle between an
 * advertising view and the log view. Backgroundworker runs Engine.Methoden.ExtractFiles on a
 * worker thread. Its callbacks send each extracted file back through ReportProgress, and the
 * ProgressChanged handler records the file, logs errors, copies the abort flags and adds the step
 * to GesamtFortschritt. The two abort flags are shared by all of these parts: the extractor polls
 * them, and the blocked-file dialog and the extractor can both set them. EntpackeDatei asks the
 * engine for one resource by message and waits on a second worker while pumping UI messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Threading;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Enums;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.Models;
using IxveNor.Setup.Ui.Extensions;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.ViewModels
{
    public class InstallationBackgroundViewModel : ViewModelBase
    {
        #region Progree 

        /// <summary>
        /// DoWork expects the RunWorkerAsync argument to be a non-empty
        /// IEnumerable&lt;EntpackeDateiModel&gt;; any other argument ends the run at once.
        /// </summary>
        protected BackgroundWorker Backgroundworker { get; } = new BackgroundWorker();

        #endregion

        #region Protokoll

        public ObservableCollection<ProtokollEintragViewModel> Protokoll { get; } = new ObservableCollection<ProtokollEintragViewModel>();

        /// <summary>
        /// Lock object registered with EnableCollectionSynchronization in the constructor, so that
        /// WPF takes it whenever the binding engine touches Protokoll.
        /// </summary>
        private readonly object protokollLock = new object();

        #endregion

        protected InstallationBackgroundViewModel(Engine engine)
            : base(engine)
        {
            GesamtFortschritt = 0;
            AktuelleInstallationViewAnsicht = InstallationViewAnsichten.Werbung;

            // An uninstall always opens on the log view, which matches SwitchInstallationsView,
            // where uninstall never leaves the log view.
            if (engine.LaunchAction == LaunchAction.Uninstall)
            {
                AktuelleInstallationViewAnsicht = InstallationViewAnsichten.Protokoll;
            }
            
            BindingOperations.EnableCollectionSynchronization(Protokoll, protokollLock);

            // On a culture change only the toggle text is raised again, so the binding fetches the
            // string translated for the new culture.
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Culture")
                {
                    SetPropertyChanged("ProtokollWerbungToggleText");
                }
            };

            // The handlers are attached in the constructor, before any run can report progress.
            // SetupVariablen is built once here from the engine and is not refreshed later.
            InitialisiereBackgroundWorker();
            SetupVariablen = SetupVariablenHelper.SetupVariablenListe(Engine);
        }

        #region Progressbar Controls

        protected List<XmlVariable> SetupVariablen { get; }

        private double gesamtFortschritt { get; set; }

        /// <summary>
        /// The progress-bar value. ProgressChanged adds each reported step to it instead of setting
        /// a percentage: with MaximumFortschritt 100 and steps of 10, it reaches 100 after ten
        /// files.
        /// </summary>
        public double GesamtFortschritt
        {
            get
            {
                return gesamtFortschritt;
            }
            set
            {
                gesamtFortschritt = value;
                SetPropertyChanged("GesamtFortschritt");
            }
        }

        private double maximumFortschritt { get; set; }

        public double MaximumFortschritt
        {
            get
            {
                return maximumFortschritt;
            }
            set
            {
                maximumFortschritt = value;
                SetPropertyChanged("MaximumFortschritt");
            }
        }

        #endregion

        #region Werbung/Protokoll

        /// <summary>
        /// Raises no change notification itself; SwitchInstallationsView raises it by hand after
        /// each change.
        /// </summary>
        public InstallationViewAnsichten AktuelleInstallationViewAnsicht { get; set; }

        /// <summary>
        /// Outside uninstall this flips between advertising and log view. Both properties are
        /// raised because the toggle text depends on the current view.
        /// </summary>
        public void SwitchInstallationsView()
        {
            switch (Engine.LaunchAction)
            {
                case LaunchAction.Uninstall:
                    AktuelleInstallationViewAnsicht = InstallationViewAnsichten.Protokoll;
                    break;
                default:
                    AktuelleInstallationViewAnsicht = AktuelleInstallationViewAnsicht ==
                                                      InstallationViewAnsichten.Protokoll
                        ? InstallationViewAnsichten.Werbung
                        : InstallationViewAnsichten.Protokoll;
                    break;
            }

            SetPropertyChanged("AktuelleInstallationViewAnsicht");
            SetPropertyChanged("ProtokollWerbungToggleText");
        }

        /// <summary>
        /// Chooses one of four translation keys from two conditions: uninstall or install, and
        /// whether the log is hidden (show text) or visible (hide text).
        /// </summary>
        public string ProtokollWerbungToggleText
        {
            get
            {
                if (IstUninstall)
                {
                    if (AktuelleInstallationViewAnsicht != InstallationViewAnsichten.Protokoll)
                    {
                        return UebersetzungsHelper.Uebersetzung("DeinstallationsverlaufAnzeigen");
                    }
                    return UebersetzungsHelper.Uebersetzung("DeinstallationsverlaufAusblenden");

                }

                if (AktuelleInstallationViewAnsicht != InstallationViewAnsichten.Protokoll)
                {
                    return UebersetzungsHelper.Uebersetzung("InstallationsverlaufAnzeigen");
                }
                return UebersetzungsHelper.Uebersetzung("InstallationsverlaufAusblenden");

            }
        }

        #endregion

        #region BackgroundWorker

        private void InitialisiereBackgroundWorker()
        {
            Backgroundworker.DoWork += DoWork;
            // ProgressChanged runs on the thread that called RunWorkerAsync, so the created-files
            // list and the progress are updated there and not on the worker thread.
            Backgroundworker.ProgressChanged += (sender, args) =>
            {
                // UserState is the model that the per-file callback in DoWork passes along. A
                // failed extraction is only logged; a successful one is recorded in
                // Engine.AngelegteDateien under the model's package id.
                if (args?.UserState is EntpackeDateiModel model)
                {
                    if (!string.IsNullOrEmpty(model.Error))
                    {
                        Engine.Methoden.Logging.Log($"Fehler beim Entpacken der Datei {model.DateiEntpacktNach}: {model.Error}");
                    }
                    else
                    {
                        InstallationsHelper.AddCreatedFile(Engine.AngelegteDateien, model.PackageId,
                            model.DateiEntpacktNach, Engine.Methoden.Logging);
                    }

                    // The flags are copied back from the model, which DoWork filled from these
                    // same flags just before it reported.
                    InstallationAutomatischAbgebrochen = model.AutomatischerAbbruch;
                    InstallationManuellAbgebrochen = model.ManuellerAbbruch;
                }

                // ProgressPercentage carries model.Fortschritt, a per-file step added to the
                // running total; a null args adds 0.
                GesamtFortschritt += args?.ProgressPercentage ?? 0;

                Engine.Methoden.Logging.Log("Neuer Fortschritt: " + GesamtFortschritt);
            };

            // Must be true, or the ReportProgress call in DoWork throws InvalidOperationException.
            Backgroundworker.WorkerReportsProgress = true;
        }

        private void DoWork(object sender, DoWorkEventArgs args)
        {
            if (!(args.Argument is IEnumerable<EntpackeDateiModel> extractingModelList) ||
                !extractingModelList.Any())
                return;

            // The callbacks, in order: an abort query polled by the extractor, a per-file report,
            // the blocked-file dialog, a record of each created file, and a signal for automatic
            // abort.
            Engine.Methoden.ExtractFiles(extractingModelList, Engine.Installationsoptionen.Installationspfad, Engine.TestMode, Program.OhneSicherung,
                () => InstallationAutomatischAbgebrochen || InstallationManuellAbgebrochen,
                model =>
                {
                    // The current flags are stamped on the model so that the UI-side handler sees
                    // the state at the time of reporting.
                    model.AutomatischerAbbruch = InstallationAutomatischAbgebrochen;
                    model.ManuellerAbbruch = InstallationManuellAbgebrochen;

                    Backgroundworker.ReportProgress(model.Fortschritt, model);
                },
                zielPfad =>
                {
                    // Cancel in the blocked-file dialog stops the installation. Normally this
                    // counts as a manual abort; in a silent run it is marked as an automatic abort
                    // instead.
                    var dialogAbgebrochen = Engine.Methoden.ShowFileIsBlockedDialog(zielPfad, Engine.MitSilentParamaterGestartet, Engine.Methoden.Logging.Log, Engine.Methoden.Logging.Exception) == DialogResult.Cancel;
                    if (dialogAbgebrochen)
                    {
                        InstallationManuellAbgebrochen = true;
                        InstallationAutomatischAbgebrochen = false;

                        if (Engine.MitSilentParamaterGestartet)
                        {
                            InstallationManuellAbgebrochen = false;
                            InstallationAutomatischAbgebrochen = true;
                        }
                    }

                    // True tells the extractor that the dialog was cancelled.
                    return dialogAbgebrochen;
                },
                (packageIdentifier, zielPfad) =>
                {
                    // Files created this way are recorded directly from the worker thread, not
                    // through ProgressChanged.
                    InstallationsHelper.AddCreatedFile(Engine.AngelegteDateien, packageIdentifier, zielPfad, Engine.Methoden.Logging);

                },
                () =>
                {
                    InstallationAutomatischAbgebrochen = true;
                });
        }

        #endregion

        #region Methoden

        /// <summary>
        /// After adding the entry, the dispatcher is pumped so the entry shows up even while the
        /// caller keeps the UI thread busy.
        /// </summary>
        protected void AddProtokollText(string key, params string[] parameter)
        {
            Protokoll.Add(new ProtokollEintragViewModel(key, parameter));
            ProcessUiTasks();
        }

        /// <summary>
        /// Queues a Background-priority callback that ends a nested DispatcherFrame, then pushes
        /// that frame. PushFrame processes all pending higher-priority work, such as rendering and
        /// input, until the callback runs. It uses CurrentDispatcher, so it only pumps the calling
        /// thread's dispatcher.
        /// </summary>
        public void ProcessUiTasks()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(a =>
            {
                frame.Continue = false;
                return null;
            }), null);
            Dispatcher.PushFrame(frame);
        }

        protected ComparablePath EntpackeDatei(EngineAktionen aktion, string name)
        {
            // If an abort is already set, the engine is not contacted and an empty path is
            // returned.
            if (InstallationAutomatischAbgebrochen || InstallationManuellAbgebrochen)
            {
                return new ComparablePath(string.Empty);
            }

            ComparablePath pfad = new ComparablePath(string.Empty);

            Engine.Methoden.Logging.Log("Entpacke " + name);

            // A new worker per call runs the engine request and the wait, while the calling thread
            // polls in the loop below.
            BackgroundWorker bgWorker = new BackgroundWorker();

            bgWorker.DoWork += (sender, args) =>
            {
                try
                {
                    // The reply callback stores the returned path. A null or empty reply marks an
                    // automatic abort, which also ends the wait below.
                    Engine.SendMessage(aktion.ToString(), name, r =>
                    {
                        if (string.IsNullOrEmpty(r?.ToString()))
                        {
                            InstallationAutomatischAbgebrochen = true;
                            InstallationManuellAbgebrochen = false;
                        }

                        pfad = new ComparablePath(r?.ToString() ?? string.Empty);

                        return r;
                    });

                    // Blocks the worker until a path arrives or either abort flag is set.
                    Engine.Methoden.WaitUntil(() => !ComparablePath.IsNullOrEmpty(pfad) || InstallationAutomatischAbgebrochen || InstallationManuellAbgebrochen);
                }
                catch (Exception e)
                {
                    // An exception leaves pfad empty, so the caller receives an empty path and the
                    // "not found" log line.
                    Engine.Methoden.Logging.Exception("Fehler beim Entpacken der Datei " + name + ".", e);
                }
            };

            bgWorker.RunWorkerAsync();

            // Polls every millisecond and processes the Windows Forms message queue so the window
            // keeps responding until the worker finishes.
            while (bgWorker.IsBusy)
            {
                Thread.Sleep(1);
                System.Windows.Forms.Application.DoEvents();
            }

            Engine.Methoden.Logging.Log(ComparablePath.IsNullOrEmpty(pfad)
                ? "Die Ressource " + name + " wurde nicht gefunden."
                : $"Datei wurde nach {pfad} entpackt");

            return pfad;
        }

        #endregion
    }
}
