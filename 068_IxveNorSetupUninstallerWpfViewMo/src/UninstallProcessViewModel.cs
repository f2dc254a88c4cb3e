/*
 * Runs the uninstall and reports its progress. StartUninstallation blocks closing the app and
 * reads the maximum progress. It moves the log file when the logger is an UninstallLogger, runs
 * the functions flagged for the start of uninstallation, removes the products, finishes up, and
 * then marks the run done and allows closing again. RefreshActualProgress polls the manager in its
 * own loop and stops only when the run is marked done or the user cancels. Both paths share the
 * UninstallationCanceled flag, and the Log collection gathers entries from this class and from the
 * user protocol logger.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Uninstaller.Wpf.Models;
using IxveNor.Setup.Uninstaller.Wpf.Views;
using IxveNor.Translation.Text;
using IxveNor.Uninstaller.Wpf.Manager;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class UninstallProcessViewModel : BaseViewModel
    {
        #region Properties

        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }
        private IMessageBoxManager MessageBoxManager { get; }
        private IUninstallationManager UninstallationManager { get; }
        private IBackupManager BackupManager { get; }
        private IFileSystemManager FileSystemManager { get; }
        private ILogger Logger { get; }
        private IAppManager AppManager { get; }
        /// <summary>
        /// Set to false after a confirmed cancel; the auto-property setter raises no change event,
        /// so the cancel command calls OnPropertyChanged itself.
        /// </summary>
        public bool CanCancelProcess { get; set; } = true;
        /// <summary>
        /// Wait in milliseconds between two polls of RefreshActualProgress, handed to Task.Delay;
        /// with 1000 the bar updates about once a second.
        /// </summary>
        public int RefreshDelay { get; set; } = 1000;
        /// <summary>
        /// Entries are added as lambdas that produce translated text, both here and through the
        /// user protocol logger wired up in the constructor.
        /// </summary>
        public TranslatableTextCollection Log { get; } = new();

        #endregion

        #region Constructor

        public UninstallProcessViewModel(
            ILogger logger,
            IUserProtocollLogger userProtocollLogger,
            IUninstallRuntimeConfiguration uninstallRuntimeConfiguration,
            IMessageBoxManager messageBoxManager,
            IUninstallationManager uninstallationManager,
            IBackupManager backupManager,
            IFileSystemManager fileSystemManager,
            IAppManager appManager)
        {
            RuntimeConfiguration = uninstallRuntimeConfiguration;
            MessageBoxManager = messageBoxManager;
            UninstallationManager = uninstallationManager;
            BackupManager = backupManager;
            Logger = logger;
            FileSystemManager = fileSystemManager;
            AppManager = appManager;
            // Sends every message of the user protocol logger into Log, so they appear in the same
            // list as this view model's own entries.
            userProtocollLogger.SetAddProtocoll(Log.Add);

            CancelUninstallCommand = new RelayCommand(async o =>
            {
                Logger.LogInformation("Der Benutzer möchte die Deinstallation abbrechen.");
                var result = await MessageBoxManager.Show(
                    Uebersetzung.TT("Soll die Deinstallation wirklich abgebrochen werden?"),
                    Uebersetzung.TT("Abbrechen?"),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.Yes);
                // Only an explicit No keeps the run going; Yes or any other result goes on to the
                // cancel steps below.
                if (result == MessageBoxResult.No)
                {
                    Logger.LogInformation("Die Deinstallation wurde nicht durch den Benutzer abgebrochen.");
                    return; // Abfrage wurde verneint; Deinstallation wird nicht abgebrochen
                }

                // The flag ends the RefreshActualProgress loop at its next check;
                // StartUninstallation never reads this flag.
                UninstallationCanceled = true;
                Log.Add(() => Uebersetzung.TT("Die Deinstallation wurde durch den Benutzer abgebrochen."));
                Logger.LogInformation("Die Deinstallation wurde durch den Benutzer abgebrochen.");
                // Records the cancel in the shared runtime configuration, where other holders of
                // that object can see it.
                uninstallRuntimeConfiguration.SetUninstallationWasCanceledByUser();
                CanCancelProcess = false;
                OnPropertyChanged(nameof(CanCancelProcess));
            });
        }

        #endregion

        #region Commands

        public ICommand CancelUninstallCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Shared between the cancel command, SetUninstallationCanceled, the polling loop and
        /// UninstallationWasCanceled.
        /// </summary>
        private bool UninstallationCanceled { get; set; } = false;

        /// <summary>
        /// Each pass fetches the current value from the manager, publishes it and waits
        /// RefreshDelay; the result is true whether the loop ended through completion or cancel.
        /// </summary>
        public async Task<bool> RefreshActualProgress()
        {
            while (!UninstallationCanceled && !UninstallationManager.IsUninstallationDone())
            {
                CurrentProgressValue = await UninstallationManager.GetActualProgress();
                OnPropertyChanged(nameof(CurrentProgressValue));
                Logger.LogDebug("Setze Deinstallationsfortschritt auf {current}/{max}", CurrentProgressValue, MaxProgressValue);
                await Task.Delay(RefreshDelay);
            }
            return true;
        }

        /// <summary>
        /// Stays 0 until StartUninstallation fills it from CalculateMaxProgress.
        /// </summary>
        public double MaxProgressValue { get; set; } = 0;

        private double _currentProgressValue = 0;
        public double CurrentProgressValue
        {
            get => _currentProgressValue;
            set
            {
                _currentProgressValue = value;
                OnPropertyChanged(nameof(CurrentProgressValue));
            }
        }

        public bool UninstallationWasCanceled()
        {
            return UninstallationCanceled;
        }

        public void SetUninstallationCanceled()
        {
            UninstallationCanceled = true;
        }

        public async Task<bool> StartUninstallation()
        {
            // Closing the app stays disabled until the re-enable call at the very end of this
            // method.
            AppManager.CanCloseApp(false);
            Logger.LogInformation("Starte Deinstallation");
            MaxProgressValue = await UninstallationManager.CalculateMaxProgress();
            OnPropertyChanged(nameof(MaxProgressValue));

            // Only a concrete UninstallLogger has its file moved, to the installation path plus
            // Setup/Protokoll; any other logger keeps its target.
            if (Logger is UninstallLogger ul)
            {
                var targetDirectory = RuntimeConfiguration.GetInstallationInformation().Installationspath.Combine("Setup", "Protokoll");
                Logger.LogInformation("Setze Verzeichnis für die Log-Datei auf {loggingTargetPath}", targetDirectory);
                await ul.ChangeLoggerTargetDirectory(FileSystemManager, targetDirectory);
            }

            // Handed to UninstallProducts, which calls it for a locked file with the path and, if
            // known, the blocking process name; the user's answer becomes a FileIsBlockedResult.
            Func<IComparablePath, string, Task<FileIsBlockedResult>> getFileIsBlockedAction =
                async (filePath, blockingProcessName) =>
                {
                    MessageBoxResult result;
                    // Without a process name only OK/Cancel is offered, because there is no
                    // process to end.
                    if (string.IsNullOrEmpty(blockingProcessName))
                    {
                        result = await MessageBoxManager.Show(
                            Uebersetzung.FormatTT("Die Datei {0} ist gesperrt. Bitte geben Sie die Datei frei oder brechen die Deinstallation ab.", filePath),
                            Uebersetzung.TT("Datei gesperrt"),
                            MessageBoxButton.OKCancel,
                            MessageBoxImage.Error,
                            MessageBoxResult.Cancel);
                    }
                    else
                    {
                        result = await MessageBoxManager.Show(
                            Uebersetzung.FormatTT("Die Datei '{0}' ist durch den Prozess '{1}' gesperrt.", filePath, blockingProcessName) + "\r\n"
                                + Uebersetzung.TT("Welche Aktion soll ausgeführt werden?") + "\r\n\r\n"
                                + Uebersetzung.TT("(Ja) Es wird versucht den blockierenden Prozess zu beenden") + "\r\n"
                                + Uebersetzung.TT("(Nein) Prüft die Datei erneut") + "\r\n" + Uebersetzung.TT("(Abbrechen) Bricht die Deinstallation ab") + "\r\n",
                            Uebersetzung.TT("Datei gesperrt"),
                            MessageBoxButton.YesNoCancel,
                            MessageBoxImage.Error,
                            MessageBoxResult.Cancel);
                    }
                    
                    // OK and No both mean check again and Yes means end the process; Cancel or any
                    // other result, including the default Cancel button, cancels the setup.
                    return result switch
                    {
                        MessageBoxResult.OK => FileIsBlockedResult.Retry,
                        MessageBoxResult.Yes => FileIsBlockedResult.KillProcess,
                        MessageBoxResult.No => FileIsBlockedResult.Retry,
                        _ => FileIsBlockedResult.CancelSetup
                    };
                };
            Log.Add(() => Uebersetzung.TT("Führe benötigte Funktionen vor Deinstallationsbeginn aus"));
            // Only functions flagged for uninstallation, Before and AtStart run at this point.
            await UninstallationManager.ExecuteFunctions(x => x.ExecuteAtUninstallation && x.Before && x.AtStart);
            await UninstallationManager.UninstallProducts(getFileIsBlockedAction);

            // Failures here and in the backup cleanup are only logged; the run still finishes and
            // returns true.
            if (!await UninstallationManager.FinishUninstallation())
            {
                Logger.LogError("Fehler beim Abschluss der Deinstallation");
            }

            if (!await BackupManager.TryDeleteSkippedFilesAndDirectories())
            {
                Logger.LogError("Fehler beim entfernen übersprungener Dateien");
            }

            // Marks the run done so the RefreshActualProgress loop exits.
            UninstallationManager.SetUninstallationDone();

            Logger.LogInformation("Deinstallation abgeschlossen");
            AppManager.CanCloseApp(true);
            return true;
        }
        #endregion
    }
}
