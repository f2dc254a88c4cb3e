/*
 * Runs the installation page: StartInstallation walks the install steps in a fixed order, while
 * RefreshActualProgress polls the installation manager and pushes progress to the view. The two
 * share cancel state held in the runtime configuration, which can be set by the CancelProcess
 * command, by a refused restore point or by a failed product install. InstallationWasCanceled
 * reads that flag between steps; once it is set the run stops early and RevertInstallation can
 * restore the earlier state. InitSlideshow builds the images shown during the run and is rebuilt
 * on language change along with the log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.Models;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// Most state lives in injected managers; the view model keeps only display state: progress
    /// values, view toggles, log entries and slideshow images.
    /// </summary>
    public class InstallationProcessViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; set; }
        private IInstallationLiteDbManager InstallationLiteDbManager { get; }
        private IInstallationManager InstallationManager { get; }
        private IFileSystemManager FileSystemManager { get; }
        private IBackupManager BackupManager { get; }
        private IMessageBoxManager MessageBoxManager { get; }
        private ILegacyManager LegacyManager { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IExternProgramsManager ExternProgramsManager { get; }
        private IAppManager AppManager { get; }

        /// <summary>
        /// Pause in milliseconds between progress polls in RefreshActualProgress.
        /// </summary>
        public int RefreshDelay { get; set; } = 1000;
        /// <summary>
        /// ShowSlideShow and ShowLog start opposite (true and false) and ToggleContent flips both,
        /// so exactly one view is visible at a time.
        /// </summary>
        public bool ShowSlideShow { get; set; } = true;
        public bool ShowLog { get; set; }

        /// <summary>
        /// Button caption for switching views: while the slideshow is hidden (log visible) it
        /// offers to hide the history, otherwise to show it.
        /// </summary>
        public string ToogleContent
        {
            get
            {
                if (!ShowSlideShow)
                {
                    return Uebersetzung.TT("Installationsverlauf ausblenden");
                }

                return Uebersetzung.TT("Installationsverlauf anzeigen");
            }
        }

        /// <summary>
        /// Shared with the user protocol logger through the callback set in the constructor, so
        /// entries added there and entries added here end up in one list.
        /// </summary>
        public TranslatableTextCollection Log { get; } = new TranslatableTextCollection();
        /// <summary>
        /// Filled by InitSlideshow; each data element maps to the WPF Image built from its Base64
        /// data.
        /// </summary>
        public Dictionary<SlideShowElement, Image> SlideShowElements = new Dictionary<SlideShowElement, Image>();

        public double MaxProgressValue { get; set; }
        public double ProgressValue { get; set; }


        /// <summary>
        /// Starts true and is set false once the run is canceled or when backups are turned off,
        /// because without a backup a cancel cannot be undone.
        /// </summary>
        public bool CanCancelProcess { get; set; } = true;

        public InstallationProcessViewModel(
            IAppManager appManager,
            ILogger logger,
            IUserProtocollLogger userProtocollLogger,
            ISetupRuntimeConfiguration configuration,
            IInstallationLiteDbManager installationLiteDbManager,
            IInstallationManager installationManager,
            IFileSystemManager fileSystemManager,
            IBackupManager backupManager,
            IMessageBoxManager messageBoxManager,
            ILegacyManager legacyManager,
            IRuntimeInformations runtimeInformations,
            IExternProgramsManager externProgramsManager)
        {
            RuntimeInformations = runtimeInformations;
            RuntimeConfiguration = configuration;
            Logger = logger;
            InstallationLiteDbManager = installationLiteDbManager;
            InstallationManager = installationManager;
            FileSystemManager = fileSystemManager;
            BackupManager = backupManager;
            MessageBoxManager = messageBoxManager;
            LegacyManager = legacyManager;
            ExternProgramsManager = externProgramsManager;
            AppManager = appManager;

            // Passes Log.Add as the add callback of the user protocol logger, so its entries
            // appear in this page's log.
            userProtocollLogger.SetAddProtocoll(Log.Add);
            
            // With the NoBackup start parameter there is nothing to restore from, so canceling is
            // disabled from the start.
            if (configuration.GetStartparameter().NoBackup)
            {
                CanCancelProcess = false;
                OnPropertyChanged(nameof(CanCancelProcess));
            }

            // Only asks the user and sets the cancel flag; the running StartInstallation and
            // RefreshActualProgress notice it at their next check.
            CancelProcess = new RelayCommand(async o =>
            {
                Logger.LogDebug("Der Benutzer möchte die Installation abbrechen.");

                // The dialog defaults to Yes and any answer other than No counts as a cancel, so
                // closing the dialog also cancels.
                if (await MessageBoxManager.Show(Uebersetzung.TT("Soll die Installation wirklich abgebrochen werden?"),
                        Uebersetzung.TT("Abbrechen?"), MessageBoxButton.YesNo, MessageBoxImage.Question,
                        MessageBoxResult.Yes) !=
                    MessageBoxResult.No)
                {
                    Logger.LogDebug("Der Benutzer hat die Installation abgebrochen.");
                    configuration.SetInstallationWasCanceled(true);
                    CanCancelProcess = false;
                    OnPropertyChanged(nameof(CanCancelProcess));
                    return;
                }

                Logger.LogDebug("Der Benutzer hat die Installation nicht abgebrochen.");
            });

        }

        /// <summary>
        /// Polls until the run is canceled or the manager reports it is done, then returns true in
        /// both cases. With RefreshDelay 1000 the bar updates about once a second.
        /// </summary>
        public async Task<bool> RefreshActualProgress()
        {
            while (!InstallationWasCanceled() && !InstallationManager.IsInstallationDone())
            {
                var actualProgress = await InstallationManager.GetActualProgress();
                // Logs only when the value actually changed, to keep the debug log short.
                if (actualProgress != ProgressValue)
                {
                    ProgressValue = actualProgress;
                    Logger.LogDebug("Setze Installationsfortschritt auf: {current}/{max}", ProgressValue,
                        MaxProgressValue);
                }

                // Raised on every pass, even when the value did not change.
                OnPropertyChanged(nameof(ProgressValue));
                await Task.Delay(RefreshDelay);
            }

            return true;
        }

        /// <summary>
        /// Besides reading the flag, it disables the cancel button as a side effect, so every check
        /// in StartInstallation also keeps the UI in step.
        /// </summary>
        public bool InstallationWasCanceled()
        {
            var result = RuntimeConfiguration.InstallationWasCanceled();

            if (result)
            {
                CanCancelProcess = false;
                OnPropertyChanged(nameof(CanCancelProcess));
            }

            return result;
        }

        /// <summary>
        /// Returns false as soon as a cancel check finds the flag set, and true only after every
        /// step has run. Most step failures are only logged and the run goes on; the one step that
        /// cancels the run itself is InstallProducts. The app may not be closed until the run
        /// finishes, and on an early return it stays blocked.
        /// </summary>
        public async Task<bool> StartInstallation()
        {
            AppManager.CanCloseApp(false);

            // Log entries are added as functions that return translated text, not as fixed
            // strings.
            Log.Add(() => { return Uebersetzung.TT("Beginne Installation"); });
            Logger.LogInformation("Beginne Installation");

            if (await InstallationManager.SelectInstallationViaStartparameter())
            {
                Logger.LogInformation("Installation über Startparameter ausgewählt");
            }

            var externProducts = RuntimeConfiguration.GetSelectedExternProducts();
            var config = RuntimeConfiguration.GetSetupConfiguration();
            var installationOptions = RuntimeConfiguration.GetInstallationOptions();
            // Needs an install path flagged IsMainPath; the log folder and the legacy cleanup
            // below are both based on it.
            var installPath = new ComparablePath(installationOptions.InstallationsPath.FirstOrDefault(x => x.IsMainPath)
                .Path);

            // Must be set before progress polling shows anything, since the view uses it as the
            // upper bound.
            MaxProgressValue = await InstallationManager.CalculateMaxProgress();
            OnPropertyChanged(nameof(MaxProgressValue));

            if (RuntimeConfiguration.GetInstallationOptions().CreateSystemRestorePoint)
            {
                Log.Add(() => { return Uebersetzung.TT("Erstelle Systemwiederherstellungspunkt"); });
                Logger.LogInformation("Erstelle Systemwiederherstellungspunkt");

                // An empty or null result means the restore point was created; any other string is
                // an error text shown to the user.
                var restorepointResult =
                    await ExternProgramsManager.CreateRestorePoint(string.Format("IxveNor Setup {0}", DateTime.Now));
                if (!string.IsNullOrEmpty(restorepointResult))
                {
                    var errortext = new List<string>()
                    {
                        Uebersetzung.TT("Folgender Fehler ist beim Erstellen des Systemwiederherstellungspunktes aufgetreten: \n"),
                        restorepointResult,
                        Uebersetzung.TT("\nWollen Sie ohne Systemwiederherstellungspunkt mit dem Setup fortfahren?")
                    };

                    // Answering No (also the default) sets the cancel flag, but the run only stops
                    // at the next check after the logger has been moved.
                    if (await MessageBoxManager.ShowMultiLineMessage(errortext, Uebersetzung.TT("Warnung"),
                            MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) ==
                        MessageBoxResult.No)
                    {
                        RuntimeConfiguration.SetInstallationWasCanceled(true);
                        CanCancelProcess = false;
                        OnPropertyChanged(nameof(CanCancelProcess));
                    }
                }
            }

            // Database settings are encrypted only when their name matches one of the selected
            // external products; with no database name this step is skipped.
            if (!string.IsNullOrEmpty(config.DatabaseSettings?.Name) &&
                externProducts.Any(x => x.Name == config.DatabaseSettings.Name))
            {
                await InstallationManager.EncryptDatabaseSettings();
            }

            // Only an InstallerLogger can switch its output folder; it moves to Setup\Protokoll
            // under the main install path.
            if (Logger is InstallerLogger installLogger)
            {

                var logTargetPath = installPath.Combine("Setup", "Protokoll");
                Logger.LogInformation("Verschiebe Logdatei nach: {logTargetPath}", logTargetPath);

                await installLogger.ChangeLoggerTargetDirectory(FileSystemManager, logTargetPath);
            }

            if (InstallationWasCanceled())
            {
                return false;
            }
            // Runs before the backup and before any cancel check that follows, so the country
            // setting is written even if the run is canceled right after.
            await InstallationManager.WriteSetupLand();

            // Read once here; the file-blocked dialogs below also use it to decide whether Cancel
            // is offered.
            var noBackUp = RuntimeConfiguration.GetStartparameter().NoBackup;
            if (!noBackUp)
            {
                Log.Add(() => { return Uebersetzung.TT("Erstelle Sicherung"); });
                Logger.LogInformation("Erstelle Sicherung");

                // Checked after the log entry so a cancel raised meanwhile skips the registry
                // backup.
                if (InstallationWasCanceled())
                {
                    return false;
                }

                await InstallationManager.BackupRegistry();

                Log.Add(() => { return Uebersetzung.TT("Sicherung erfolgreich erstellt"); });
                Logger.LogInformation("Sicherung erfolgreich erstellt");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            if (!await InstallationManager.InstallExternPrograms())
            {
                Logger.LogError("Fehler bei der Installation eines externen Programmes");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }
            // Called by InstallProducts when a file is locked. It picks one of four dialogs:
            // whether a blocking process is known, and whether backups are off, which removes the
            // Cancel choice. Example: unknown process and NoBackup gives an OK-only dialog, whose
            // OK maps to Retry.
            Func<IComparablePath, BlockingProcess, Task<FileIsBlockedResult>> getFileIsBlockedAction =
                async (filePath, blockingProcess) =>
                {
                    MessageBoxResult result;

                    // With no process name there is no process to end, so the choices are only
                    // retry (OK) or, with a backup, cancel.
                    if (string.IsNullOrEmpty(blockingProcess?.ProcessName))
                    {
                        if (noBackUp)
                        {
                            result = await MessageBoxManager.Show(
                                Uebersetzung.FormatTT(
                                    "Die Datei {0} ist gesperrt. Bitte geben Sie die Datei frei, da keine Sicherung der Dateien angelegt werden sollte ist ein Abbruch der Installation nicht möglich.",
                                    filePath),
                                Uebersetzung.TT("Datei gesperrt"), MessageBoxButton.OK, MessageBoxImage.Error,
                                MessageBoxResult.Cancel);
                        }
                        else
                        {
                            result = await MessageBoxManager.Show(
                                Uebersetzung.FormatTT(
                                    "Die Datei {0} ist gesperrt. Bitte geben Sie die Datei frei oder brechen die Installation ab.",
                                    filePath),
                                Uebersetzung.TT("Datei gesperrt"), MessageBoxButton.OKCancel, MessageBoxImage.Error,
                                MessageBoxResult.Cancel);
                        }
                    }
                    else
                    {
                        // The 250 passed last is used only for the dialogs that name a blocking
                        // process.
                        if (noBackUp)
                        {
                            result = await MessageBoxManager.Show(Uebersetzung.FormatTT("Die Datei '{0}' ist durch den Prozess '{1}' gesperrt.", filePath, blockingProcess.ProcessName) + "\r\n" +
                                                                  Uebersetzung.TT("Welche Aktion soll ausgeführt werden?") + "\r\n\r\n" +
                                                                  Uebersetzung.TT("(Ja) Es wird versucht den blockierenden Prozess zu beenden") + "\r\n" +
                                                                  Uebersetzung.TT("(Nein) Prüft die Datei erneut") +
                                                                  "\r\n\r\n" +
                                                                  Uebersetzung.TT("Da keine Sicherung der Dateien angelegt werden sollte, ist ein Abbruch nicht möglich.") +
                                                                  "\r\n",
                                Uebersetzung.TT("Datei gesperrt"), MessageBoxButton.YesNo, MessageBoxImage.Error,
                                MessageBoxResult.Cancel, 250d); ;
                        }
                        else
                        {
                            result = await MessageBoxManager.Show(
                                Uebersetzung.FormatTT("Die Datei '{0}' ist durch den Prozess '{1}' gesperrt.", filePath, blockingProcess.ProcessName) + "\r\n" +
                                Uebersetzung.TT("Welche Aktion soll ausgeführt werden?") + "\r\n\r\n" +
                                Uebersetzung.TT("(Ja) Es wird versucht den blockierenden Prozess zu beenden") + "\r\n" +
                                Uebersetzung.TT("(Nein) Prüft die Datei erneut") + "\r\n" +
                                Uebersetzung.TT("(Abbrechen) Bricht die Installation ab") + "\r\n",
                                Uebersetzung.TT("Datei gesperrt"), MessageBoxButton.YesNoCancel,
                                MessageBoxImage.Error, MessageBoxResult.Cancel, 250d);
                        }
                    }

                    // OK and No both mean check the file again, and Yes means try to end the
                    // process. Any other answer, including Cancel or closing the dialog, becomes
                    // CancelSetup.
                    switch (result)
                    {
                        case MessageBoxResult.OK:
                            return FileIsBlockedResult.Retry;
                        case MessageBoxResult.No:
                            return FileIsBlockedResult.Retry;
                        case MessageBoxResult.Yes:
                            return FileIsBlockedResult.KillProcess;
                        default:
                            return FileIsBlockedResult.CancelSetup;
                    }
                };

            if (InstallationWasCanceled())
            {
                return false;
            }

            Log.Add(() => { return Uebersetzung.TT("Führe benötigte Funktionen vor Installationsbeginn aus"); });
            // Runs functions marked for installation, before, and at start; the matching
            // after-functions run once the products are installed.
            await InstallationManager.ExecuteFunctions(x => x.ExecuteAtInstallation && x.Before && x.AtStart);

            // The only step whose failure cancels the run: the flag is set so the caller can
            // revert, and the method returns false at once.
            if (!await InstallationManager.InstallProducts(getFileIsBlockedAction))
            {
                RuntimeConfiguration.SetInstallationWasCanceled(true);
                CanCancelProcess = false;
                OnPropertyChanged(nameof(CanCancelProcess));
                return false;
            }

            Log.Add(() => { return Uebersetzung.TT("Führe Funktionen vor dem Installationsende aus"); });
            await InstallationManager.ExecuteFunctions(x => x.ExecuteAtInstallation && x.After);

            if (InstallationWasCanceled())
            {
                return false;
            }
            
            // The failures of this and the following steps are logged only and do not stop the
            // run.
            if (!await InstallationManager.FinishIndependentProductInstallation())
            {
                Logger.LogError("Fehler bei der Beendigung einer selbständigen Produktinstallation");
            }
            
            if (InstallationWasCanceled())
            {
                return false;
            }

            if (!await InstallationManager.RemoveObsoleteOldFiles())
            {
                Logger.LogError("Fehler beim entfernen nicht mehr benötigter Dateien");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            if (!await InstallationManager.FinishInstallation())
            {
                Logger.LogError("Fehler bei der Beendigung der Installation");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            if (!await InstallationManager.CreateUninstall())
            {
                Logger.LogError("Fehler beim Erstellen der Deinstallationsinformationen");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            // Setup files and partner data are copied unless the selected installation is a
            // single-instance setup; with no installation selected they are copied.
            var selectedInstallation = RuntimeConfiguration.GetInstallationInformation();
            if (selectedInstallation == null || !selectedInstallation.IsSingleInstanceSetup)
            {
                await InstallationManager.CopySetupToTarget();
                await InstallationManager.CopyPartnerData();
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            // Old installations are removed only for a selected installation flagged both legacy
            // and Cobra, using the main install path.
            if (selectedInstallation != null && selectedInstallation.IsLegacyInstallation && selectedInstallation.IsLegacyCobra &&
                !await LegacyManager.RemoveOldCobraInstallation(installPath))
            {
                Logger.LogError("Fehler beim Entfernen von veralteten Installationen");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            Log.Add(() => { return Uebersetzung.TT("Beende die Installation"); });

            if (!await BackupManager.TryDeleteSkippedFilesAndDirectories())
            {
                Logger.LogError("Fehler beim Versuch übersprungene Dateien zu entfernen");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            // RefreshActualProgress stops its loop once IsInstallationDone is true, and the app
            // may be closed again.
            InstallationManager.SetInstallationDone();
            AppManager.CanCloseApp(true);
            Log.Add(() => { return Uebersetzung.TT("Installation abgeschlossen"); });
            Logger.LogInformation("Installation abgeschlossen");

            return true;
        }

        /// <summary>
        /// Flips both view flags and raises change events for them and for the button caption,
        /// which depends on ShowSlideShow.
        /// </summary>
        public void ToggleContent()
        {
            ShowSlideShow = !ShowSlideShow;
            ShowLog = !ShowLog;

            OnPropertyChanged(nameof(ShowSlideShow));
            OnPropertyChanged(nameof(ShowLog));
            OnPropertyChanged(nameof(ToogleContent));

            Logger.LogDebug(
                "Benutzer schaltet Installationsansicht um: Slideshow -> {ShowSlideShow} - Log -> {ShowLog}",
                ShowSlideShow, ShowLog);
        }

        /// <summary>
        /// A broken element, such as bad Base64 data, an image that cannot be decoded or a
        /// duplicate key in SlideShowElements, is logged and skipped, and the rest still load.
        /// Elements with a link get a hand cursor to show they can be clicked.
        /// </summary>
        public async Task<bool> InitSlideshow()
        {
            Logger.LogDebug("Initialisiere Slideshow");

            // Elements are chosen by the current UI culture and the language code from the setup
            // configuration.
            var list = InstallationLiteDbManager.GetSlideShowElements(new CultureInfo(RuntimeInformations.GetLocalizationName()), RuntimeConfiguration.GetSetupConfiguration().LanguageSettings.Kuerzel);
            foreach (var slideShowElement in list)
            {
                try
                {
                    var data = Convert.FromBase64String(slideShowElement.Base64String);
                    var image = new BitmapImage();

                    image.BeginInit();
                    image.StreamSource = new MemoryStream(data);
                    image.EndInit();

                    var imageElement = new Image { Source = image, Cursor = string.IsNullOrWhiteSpace(slideShowElement.Link) ? System.Windows.Input.Cursors.Arrow : System.Windows.Input.Cursors.Hand }; ;
                    SlideShowElements.Add(slideShowElement, imageElement);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Fehler beim hinzufügen eines Bildes in die Slideshow");
                }
            }

            // The work above is synchronous; the yield only makes this method return a task. It
            // always returns true.
            await Task.Yield();
            return true;
        }

        /// <summary>
        /// Adds the two log entries before restoring, so the user sees why the restore runs.
        /// </summary>
        public async Task<bool> RevertInstallation()
        {
            Log.Add(() => { return Uebersetzung.TT("Die Installation wurde abgebrochen."); });
            Log.Add(() => { return Uebersetzung.TT("Stelle Ursprungszustand wieder her."); });

            await BackupManager.RestoreStateBeforeInstallation();
            return true;
        }

        public ICommand CancelProcess { get; set; }


        /// <summary>
        /// The dictionary is cleared first because InitSlideshow uses Add, which would fail on keys
        /// that are already there; the images are then rebuilt for the new language.
        /// Log.ReTranslate refreshes the log entries for the new language.
        /// </summary>
        public override async void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            Log.ReTranslate();

            SlideShowElements.Clear();
            await InitSlideshow();
        }
    }
}
