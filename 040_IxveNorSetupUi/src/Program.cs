/*
 * Entry point of the setup UI process. It reads the start arguments and sets up logging through
 * the shared Methoden object. It then makes a .SetupTemp folder below the start folder the working
 * folder, and builds the Engine and the main Fenster window. Main calls InitialisiereFenster,
 * which blocks in Fenster.ShowDialog until the window closes, and in silent mode until the
 * installation reports it is finished; afterwards temp files are removed and the log is flushed.
 * The static properties are the state these methods share, so Methoden must be assigned before the
 * other members can do their work, and Main's finally block undoes the folder change through
 * SetzeArbeitsverzeichnisZurueck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.External;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Serializing;
using IxveNor.Setup.Ui.Enums;
using IxveNor.Setup.Ui.Models;
using IxveNor.Setup.Ui.ViewModels;
using IxveNor.Setup.Ui.Views;
using LaunchAction = IxveNor.Setup.Share.Enum.LaunchAction;

namespace IxveNor.Setup.Ui
{
    public static class Program
    {

        /// <summary>
        /// Shared gateway to logging, file system, dialogs and the pipe. It is null until Main
        /// assigns it, which SetzeArbeitsverzeichnisZurueck and Main's catch block both test for.
        /// </summary>
        private static ISetupExternalMethods Methoden { get; set; }

        /// <summary>
        /// Created in InitialisiereFenster and ended when the window closes or a silent
        /// installation finishes.
        /// </summary>
        private static Engine Engine { get; set; }

        private static Fenster Fenster { get; set; }

        /// <summary>
        /// Dispatcher of the STA thread running Main, captured before the Engine is created and
        /// handed to it.
        /// </summary>
        private static Dispatcher BootstrapperDispatcher { get; set; }

        /// <summary>
        /// Main always sets this to Install before the Engine is created.
        /// </summary>
        private static LaunchAction LaunchAction { get; set; }

        /// <summary>
        /// Set from the start arguments. True skips the preloader, hides the window and makes
        /// InitialisiereFenster wait for the installation to finish.
        /// </summary>
        private static bool Silent { get; set; }

        public static bool OhneSicherung { get; set; }

        /// <summary>
        /// Process working folder at start, restored by SetzeArbeitsverzeichnisZurueck.
        /// </summary>
        private static ComparablePath StartArbeitsVerzeichnis { get; set; }

        /// <summary>
        /// The .SetupTemp subfolder of StartArbeitsVerzeichnis, used as the working folder during
        /// setup and deleted afterwards; null when the start folder is null.
        /// </summary>
        private static ComparablePath AktuellesArbeitsVerzeichnis { get; set; }

        /// <summary>
        /// Switches back to the start folder first, so the temp folder is no longer the process's
        /// current directory when it is deleted; deletion errors are ignored. Does nothing while
        /// Methoden is null. It can run twice (silent finish and Main's finally), and the existence
        /// check skips the delete when the folder is already gone.
        /// </summary>
        public static void SetzeArbeitsverzeichnisZurueck()
        {
            if (Methoden != null)
            {
                Methoden.FileSystem.SetCurrentDirectory(StartArbeitsVerzeichnis);
                if (Methoden.FileSystem.DirectoryExists(AktuellesArbeitsVerzeichnis))
                {
                    try
                    {
                        Methoden.FileSystem.DirectoryDelete(AktuellesArbeitsVerzeichnis, Methoden.Logging.Exception);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// STAThread is required because WPF windows are created on this thread.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                Bson.RegisterBsonMapper();

                // Positional arguments: 0 is the log folder, 1 the engine executable, 2 the log
                // file name and 3 the language code. With no arguments, all of them become empty.
                var binDir = new ComparablePath(args.Any() ? args[0] : string.Empty);
                var logDateiname = new ComparablePath(args.Any() ? args[2] : string.Empty);
                
                Silent = StartParameterHelper.IsSilent(args);
                // Temp files are deleted automatically unless the manual-delete switch is among
                // the arguments.
                DeleteTempFiles = !StartParameterHelper.ManualDeleteFiles(args);

                Methoden = new SetupExternalMethods(Silent, DeleteTempFiles);
                // The logging target must be set before the first Log call below.
                Methoden.Logging.SetzeLoggingOrdnerUndDateinamen(binDir, logDateiname);

                // Logs and flushes any exception that escapes every handler, since the process can
                // end right after this event.
                AppDomain.CurrentDomain.UnhandledException += (sender, eventArgs) =>
                {
                    Methoden.Logging.Log("UnhandledException");
                    Methoden.Logging.Log(eventArgs.ExceptionObject?.ToString());
                    Methoden.Logging.Flush();
                };

                Methoden.Logging.Log("Setup-UI. gestartet");

                OhneSicherung = StartParameterHelper.OhneSicherung(args);
                StartArbeitsVerzeichnis = Methoden.FileSystem.GetCurrentDirectory();
                // Example: started in folder X, the working folder becomes X\.SetupTemp.
                AktuellesArbeitsVerzeichnis = StartArbeitsVerzeichnis?.Combine(".SetupTemp");

                // Mit Adminrechten kann es sein, dass man keine Schreibrecht im Setup-Verzeichnis hat.
                // Dann muss eine Meldung ausgegeben werden, die erklärt, dass man das Setup in einen Ordner mit Schreibrechten ausführen muss.
                if (!Methoden.FileSystem.DirectoryExists(AktuellesArbeitsVerzeichnis, false) &&
                    Methoden.FileSystem.DirectoryCreate(AktuellesArbeitsVerzeichnis, false) == null)
                {
                    // A null result from DirectoryCreate counts as failure. The dialog runs
                    // through the current dispatcher, and its answer is captured in the closure.
                    var result = System.Windows.Forms.DialogResult.None;
                    Dispatcher.CurrentDispatcher.Invoke(() => { result = Methoden.ShowDialog("Es sind keine Schreibrechte im aktuellen Ordner des Setups verfügbar. Bitte das Setup in einen Ordner kopieren in dem Schreibrechte verfügbar sind und erneut ausführen. Das aktuelle Setup wird beendet.", "Fehler beim Starten des Setups", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); });
                    // On OK the UI cleans up, writes STOP to the pipe and exits with the
                    // NoRightsToWriteInWorkingDirectory code. The finally block makes STOP and the
                    // exit happen even if the cleanup throws.
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        try
                        {
                            Methoden.FileSystem.TryToDeleteTempFiles();
                            Methoden.Logging.Log("Schliesse Setup-UI.");
                        }
                        catch (Exception exception)
                        {
                            Methoden.Logging.ExceptionWithStackTrace("Fehler beim Schließen des Setups ohne Schreibrechte.",exception);
                        }
                        finally
                        {
                            // With throwExceptionOnTimeout false, a timeout on this write does not
                            // throw on the exit path.
                            Methoden.Pipes.Pipe.Write("STOP", Methoden, throwExceptionOnTimeout: false);
                            Methoden.ExitEnvironment((int)ExitCodes.NoRightsToWriteInWorkingDirectory);
                        }
                        return;
                    }
                }

                // From here on, relative paths resolve against .SetupTemp.
                Methoden.FileSystem.SetCurrentDirectory(AktuellesArbeitsVerzeichnis);

                var engineExePfad = new ComparablePath(args.Any() ? args[1] : string.Empty);
                var sprachkuerzel = args.Any() ? args[3] : string.Empty;

                LogSystemAndUserInformations();

                Methoden.Logging.Log("UI gestartet");
                Methoden.Logging.Log("Werte Start-Argumente aus");
                LaunchAction = LaunchAction.Install;

                BootstrapperDispatcher = Dispatcher.CurrentDispatcher;

                // Blocks until the window loop has ended. The arguments from index 3 on, language
                // code included, are what the Engine receives.
                InitialisiereFenster(engineExePfad, sprachkuerzel, args.Skip(3).ToList());

                // Reached only when the window loop returned without an exception.
                Methoden.FileSystem.TryToDeleteTempFiles();
                Methoden.Logging.Log("Schliesse Setup-UI.");
                Methoden.Logging.Flush();
            }
            catch (Exception exception)
            {
                // If the failure happened before Methoden was assigned, there is no log yet, so the
                // original exception is rethrown.
                if (Methoden == null)
                {
                    throw;
                }
                // The exception is logged rather than rethrown, so Main ends normally after the
                // finally block.
                Methoden.Logging.ExceptionWithStackTrace("Unbehandelter Fehler beim Ausführen der Setup-UI.", exception);
            }
            finally
            {
                // Runs on success and on failure, before the final flush.
                SetzeArbeitsverzeichnisZurueck();
                Methoden?.Logging.Flush();
            }
        }

        /// <summary>
        /// Passed to SetupExternalMethods in Main; it is false when the start arguments ask for
        /// manual deletion.
        /// </summary>
        public static bool DeleteTempFiles { get; set; }

        /// <summary>
        /// Shows the preloader while the Engine is created, builds the Fenster, picks the first
        /// step and then blocks in ShowDialog. In non-silent runs canClose starts true and the
        /// method returns once the window closes. In silent runs the window is hidden on Loaded,
        /// and the loop after ShowDialog keeps pumping messages until the installation-finished
        /// handler sets canClose.
        /// </summary>
        private static void InitialisiereFenster(ComparablePath engineExePfad, string sprachkuerzel, List<string> args)
        {
            // The executable's own icon is reused for the preloader and the main window.
            var icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location).ToImageSource();

            Preloader preloader = null;
            if (!Silent)
            {
                preloader = new Preloader(sprachkuerzel)
                {
                    Icon = icon
                };

                Methoden.Logging.Log("Starte Preloader");
                preloader.Show();
            }

            Methoden.Logging.Log("Starte Engine");

            // The Engine is constructed while the preloader is visible; the preloader is closed
            // only once Fenster exists.
            Engine = new Engine(Methoden, LaunchAction, BootstrapperDispatcher, engineExePfad, args);

            Methoden.Logging.Log("Engine gestartet");

            Engine.GetTextMessage += (str) => { Methoden.ConsoleWriteLine(str); };

            Fenster = new Fenster(Engine) { Icon = icon };
            // Closing the window always ends the Engine.
            Fenster.Closed += (sender, a) =>
            {
                Engine.EndEngine();
            };

            preloader?.Close();

            bool canClose = !Silent;

            // With automatic installation, non-silent runs jump to the installation or
            // open-programs step. Silent runs go straight to InstallationViewModel without the
            // open-process check; through Fenster's PropertyChanged handler, this shows the
            // progress view.
            if (Engine.AutomatischeInstallation)
            {
                if (!Silent)
                {
                    Fenster.GeheZurInstallationOderOffenenProzessen();
                }
                else
                {
                    var installationsViewModel = new InstallationViewModel(Fenster.FensterViewModel);
                    Fenster.FensterViewModel.AktuellerSetupSchritt = installationsViewModel;
                    // Subscribed before ShowDialog so the finish is caught. It releases the wait
                    // loop below, restores the folder and ends the Engine.
                    installationsViewModel.InstallationFertig += () =>
                    {
                        canClose = true;
                        SetzeArbeitsverzeichnisZurueck();
                        Engine.EndEngine();
                    };
                }
            }

            if (Silent)
            {
                Methoden.Logging.Log("Starte unsichtbare Installation");
                // ShowDialog still runs its message loop, but the window is hidden as soon as it
                // has loaded.
                Fenster.Loaded += (sender, l) =>
                {
                    var window = sender as System.Windows.Window;
                    window?.Hide();
                };
            }
            else
            {
                Methoden.Logging.Log("Zeige UI");
            }

            Fenster.ShowDialog();

            // Example: a silent run returns from ShowDialog, then sleeps 1 ms per round and
            // processes pending messages until InstallationFertig sets canClose to true.
            while (!canClose)
            {
                Thread.Sleep(1);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Extension used on the associated icon; Int32Rect.Empty converts the whole icon rather
        /// than a cut-out.
        /// </summary>
        private static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            var imageSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            return imageSource;
        }

        /// <summary>
        /// Writes machine and identity details to the log for diagnosis. An exception stops the
        /// listing at that point and is logged instead of propagating. Each
        /// WindowsIdentity.GetCurrent call fetches the current identity anew.
        /// </summary>
        private static void LogSystemAndUserInformations()
        {
            try
            {
                Methoden.Logging.Log("Erzeuge Systeminformationen");
                Methoden.Logging.Log("---------------------------");
                Methoden.Logging.Log("MachineName: " + Environment.MachineName);
                Methoden.Logging.Log("UserDomainName: " + Environment.UserDomainName);
                Methoden.Logging.Log("CurrentDirectory: " + Environment.CurrentDirectory);
                Methoden.Logging.Log("SystemDirectory: " + Environment.SystemDirectory);
                Methoden.Logging.Log("CommandLine: " + Environment.CommandLine);

                Methoden.Logging.Log("Erzeuge Nutzerinformationen");
                Methoden.Logging.Log("---------------------------");
                Methoden.Logging.Log("Name: " + WindowsIdentity.GetCurrent().Name);
                Methoden.Logging.Log("RunAs: " + Environment.UserName);
                Methoden.Logging.Log("AuthenticationType: " + WindowsIdentity.GetCurrent().AuthenticationType);
                Methoden.Logging.Log($"ImpersonationLevel: {WindowsIdentity.GetCurrent().ImpersonationLevel}");
                Methoden.Logging.Log($"Anonymous: {WindowsIdentity.GetCurrent().IsAnonymous}");
                Methoden.Logging.Log($"Authenticated: {WindowsIdentity.GetCurrent().IsAuthenticated}");
                Methoden.Logging.Log($"Guest: {WindowsIdentity.GetCurrent().IsGuest}");
                Methoden.Logging.Log($"System: {WindowsIdentity.GetCurrent().IsSystem}");
                Methoden.Logging.Log($"BootstrapContext: {WindowsIdentity.GetCurrent().BootstrapContext}");
                Methoden.Logging.Log("Label: " + WindowsIdentity.GetCurrent().Label);

                Methoden.Logging.Log("Claims:");
                foreach (var claim in WindowsIdentity.GetCurrent().Claims)
                {
                    Methoden.Logging.Log(" Value: " + claim.Value);
                }

                var groups = WindowsIdentity.GetCurrent().Groups;

                // Groups and Actor can be null, so each is checked before listing.
                if (groups != null)
                {
                    Methoden.Logging.Log("Groups:");
                    foreach (var identityReference in groups)
                    {
                        Methoden.Logging.Log(" Value: " + identityReference.Value);
                    }
                }

                Methoden.Logging.Log("Device Claims:");
                foreach (var deviceClaim in WindowsIdentity.GetCurrent().DeviceClaims)
                {
                    Methoden.Logging.Log(" Value: " + deviceClaim.Value);
                }

                var actor = WindowsIdentity.GetCurrent().Actor;

                if (actor != null)
                {
                    Methoden.Logging.Log("Actor:");
                    Methoden.Logging.Log(" Name: " + actor.Name);
                    Methoden.Logging.Log(" AuthenticationType: " + actor.AuthenticationType);
                    Methoden.Logging.Log($" BootstrapContext: {actor.BootstrapContext}");
                    Methoden.Logging.Log($" IsAuthenticated: {actor.IsAuthenticated}");
                    Methoden.Logging.Log(" Label: " + actor.Label);
                }
            }
            catch (Exception exception)
            {
                Methoden.Logging.Exception("Fehler beim ermitteln der Nutzer\\Systeminformationen", exception);
            }
        }
    }
}
