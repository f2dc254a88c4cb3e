/*
 * Drives a setup executable that carries its UI, settings and payloads as embedded resources. It
 * checks for administrator rights, loads the setup information, installs the required external
 * products, extracts the UI program to disk and starts it elevated. It then serves the UI's
 * requests over a named pipe until the UI sends STOP. Start is the entry point and returns the
 * process exit code, and the steps before the UI launch can end it early with their own code.
 * While the UI runs, ConnectWithUi handles one request per pipe connection, and the handlers
 * answer on the same pipe through Methoden.Pipes.Pipe.Write with the shared TestMode flag.
 * Setupinformationen, loaded in Start, feeds the language-dependent resource names and several
 * replies, and ExtractedUiPfad, set when the UI is extracted, is what End deletes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IxveNor.Setup.Share;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.External;
using IxveNor.Setup.Share.Models.Serialisierung;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Serializing;
using IxveNor.Setup.Engine.Models;
using IxveNor.Setup.Engine.Interfaces;
using IxveNor.Setup.Engine.Helper;

namespace IxveNor.Setup.Engine
{
    /// <summary>
    /// Construct it with the command line, then call Start, which creates the pipes that
    /// ConnectWithUi later serves.
    /// </summary>
    public class Run
    {
        /// <summary>
        /// Reads the switches from the command line because Methoden is built from the silent and
        /// temp-file flags; the unhandled-exception handler only logs and flushes, so the process
        /// still terminates afterwards.
        /// </summary>
        public Run(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, eventArgs) =>
            {
                Methoden.Logging.Log("UnhandledException");
                Methoden.Logging.Log(eventArgs.ExceptionObject?.ToString());
                
                Methoden.Logging.Flush();
            };

            Silent = StartParameterHelper.IsSilent(args);

            TestMode = StartParameterHelper.TestModusAktiv(args);

            // Temp files are deleted automatically unless the manual-delete switch is present.
            DeleteTempFiles = !StartParameterHelper.ManualDeleteFiles(args);

            Argumente = args; 
            Methoden = new SetupExternalMethods(Silent, DeleteTempFiles);

            // The command line is logged only when there is at least one argument.
            if (args.Any()) Methoden.Logging.Log($"Startparameter: {String.Join(" ", args)}");
            FensterMethoden = new Models.FensterMethods();
        }

        /// <summary>
        /// Kept unchanged so StartUi can append these arguments after its own leading values for
        /// the UI process.
        /// </summary>
        private readonly string[] Argumente;
        
        // Interfaces
        public IFenster FensterMethoden { get; set; }
        public ISetupExternalMethods Methoden { get; set; }
        

        // Ressourcen
        public List<MsiProductDefinition> MsiProductDefinitionen { get; set; }
        /// <summary>
        /// Loaded by HoleSetupInformationen and read by the handlers that answer the UI; its
        /// Sprachversion code picks the icon and progress-image databases.
        /// </summary>
        private ISetup Setupinformationen { get; set; }
        /// <summary>
        /// Set by StartUi after extracting the UI program and read by End, which deletes that file
        /// when the setup finishes.
        /// </summary>
        private ComparablePath ExtractedUiPfad { get; set; }
        
        //Parameter
        private bool Silent { get; set; }
        /// <summary>
        /// Passed to every pipe read and write in this class.
        /// </summary>
        private bool TestMode { get; set; }
        
        private bool DeleteTempFiles { get; set; }

        // Methoden
        public int Start()
        {

            Methoden.Logging.Log($"Starte Setup");

            Methoden.Logging.Log("Werte Startparameter aus");
            
            Methoden.Logging.Log("Erzeuge Pipes zur Kommunikation");
            // The pipes are created before the rights check, so they exist even when Checks ends
            // the setup with code 2.
            Methoden.CreatePipes("IxveNorSetupPipe1", "IxveNorSetupPipe2");

            // The early returns below leave from inside the try, so End still runs in the finally
            // block, but the closing log line and flush at the end of this method are skipped.
            int exitCode = Checks();

            try
            {
                if (exitCode != 0)
                {
                    Methoden.Logging.Log($"Beende Setup mit Exitcode: {exitCode}");
                    return exitCode;
                }

                // Registers the BSON mapping before any setup database is read from the resources.
                Bson.RegisterBsonMapper();

                Assembly executingAssembly = Assembly.GetExecutingAssembly();

                LogRessourcen(executingAssembly);

                // Returns 3 when the setup database resource is missing or yields no setup
                // information.
                exitCode = HoleSetupInformationen(executingAssembly);
                if (exitCode != 0)
                {
                    Methoden.Logging.Log($"Beende Setup mit Exitcode: {exitCode}");
                    return exitCode;
                }
                
                // The UI culture name, such as de-DE, is compared exactly against the display-name
                // keys of the external products.
                string kultur = Thread.CurrentThread.CurrentUICulture.Name;
                
                Methoden.Logging.Log("Ermittle Dateien die für die Setupausführung benötigt werden");
                string sprachKuerzel = String.Empty;

                if (Setupinformationen is IInstallerSetup packageZusammenstellung)
                {
                    // Only installer setups get a language code. It falls back to DE when there is
                    // no language version or code, and it stays empty for any other setup kind.
                    sprachKuerzel = Setupinformationen.Sprachversion?.Kuerzel ?? "DE";
                    
                    if (packageZusammenstellung.ExternePackages != null)
                    {
                        // Only products flagged as required are processed.
                        List<ExternesProdukt> externeProdukte = 
                            packageZusammenstellung.ExternePackages.Where(p => p.MussInstalliertSein).ToList();
                        if (externeProdukte.Any())
                        {
                            // Once one product returns a nonzero code, later products are still
                            // logged but not installed, and that first code becomes the exit code
                            // of the setup.
                            externeProdukte.ForEach(ep =>
                            {
                                string ausgabeName = ep.Name;
                                if (ep.Anzeigenamen != null)
                                {
                                    // The product's Name stays in use when no display name has a
                                    // key equal to the culture name.
                                    KeyValuePair anzeigeName= ep.Anzeigenamen.FirstOrDefault(a => a.Key == kultur);
                                    if (anzeigeName != null)
                                    {
                                        ausgabeName = anzeigeName.Value;
                                    }
                                }

                                Methoden.Logging.Log($"Prüfe Installation von {ep.Name}");
                                if (exitCode == 0)
                                {
                                    exitCode = ExternesProduktHelper.InstalliereExternesProdukt(ep, this, ausgabeName, executingAssembly, false);
                                } 
                            });
                        }
                    }
                }

                if (exitCode != 0)
                {
                    Methoden.Logging.Log($"Beende Setup mit Exitcode: {exitCode}");
                    return exitCode;
                }

                Methoden.Logging.Log("Lese MSI Produktcodes ein");
                MsiProductDefinitionen = new List<MsiProductDefinition>();
                // Fills the list in place from the engine assembly's resources; the count logged
                // next is taken over all definitions read.
                MsiDefinitionHelper.LiesMsiProductDefinitions(MsiProductDefinitionen, Methoden, executingAssembly);
                Methoden.Logging.Log($"{MsiDefinitionHelper.AllCount(MsiProductDefinitionen)} MSI Produktcodes eingelesen");
               
                Methoden.Logging.Log($"Lade UI Ressourcen");
                // Zuerst unsere Hilfsdatei entpacken, 
                Stream uiStream = Methoden.Assembly.GetManifestResourceStream(executingAssembly, "IxveNor.Setup.Engine.Assembly.IxveNor.Setup.Ui.exe");

                if (uiStream == null)
                {
                    Methoden.Logging.Log($"Laden der UI Ressourcen fehlgeschlagen");
                    Methoden.ShowDialog("Setup-Ui nicht gefunden", "Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    
                    exitCode = 1;
                }
                else
                {
                    Methoden.Logging.Log($"Starte UI");
                    // Blocks until the UI has sent STOP and exited. The result is the UI process
                    // exit code, or 1 when the UI file could not be extracted.
                    exitCode = StartUi(uiStream, new ComparablePath("IxveNorInstaller.Ui.Exe"), Argumente, sprachKuerzel);
                    // Codes 0 and 1 pass through unchanged; any other value is logged and reported
                    // as 9, so a UI that ends with 5 gives exit code 9.
                    if (exitCode != 0 && exitCode != 1)
                    {
                        Methoden.Logging.Log($"UI beendet mit ExitCode: {exitCode}");
                        exitCode = 9;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the steps above ends with code 1. This includes an unknown
                // action name sent by the UI.
                Methoden.Logging.Exception($"Exception: {e.Message}", e);
                exitCode = 1;
            }
            finally
            {
                // Runs on every path out of the try, including the early returns, to remove the
                // extracted UI program and the temp files.
                End();
            }
            
            Methoden.Logging.Log($"Beende Setup mit Exitcode: {exitCode}");

            Methoden.Logging.Flush();
            return exitCode;
        }

        /// <summary>
        /// Writes the names of all embedded resources to the log, one per line.
        /// </summary>
        private void LogRessourcen(Assembly executingAssembly)
        {
            Methoden.Logging.Log("Eingebettete Ressourcen:");
            foreach (string ressource in executingAssembly.GetManifestResourceNames())
            {
                Methoden.Logging.Log(ressource);
            }
        }

        /// <summary>
        /// Returns 2 and shows an error dialog when the user lacks administrator rights, otherwise
        /// 0. It runs before any resource is read.
        /// </summary>
        private int Checks()
        {
            if (!Methoden.HatAdministratorRechte())
            {
                Methoden.ShowDialog("Keine Administratorrechte vorhanden!", "Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                Methoden.Logging.Log("Nutzer besitzt KEINE Admin-Rechte");
                return 2;
            }

            Methoden.Logging.Log("Nutzer besitzt Admin-Rechte");
            return 0;
        }

        /// <summary>
        /// Builds the UI command line, extracts the UI program and starts it, then hands over to
        /// the pipe loop. It returns 1 without starting anything when the extracted file does not
        /// exist.
        /// </summary>
        private int StartUi(Stream uiStream, ComparablePath fileName, string[] args, string sprachkuerzel)
        {
            // When the startup path already ends in a backslash, a second one is appended, so D:\
            // becomes D:\\ and the closing quote added below is not read as an escaped quote by
            // the usual Windows argument parsing.
            string dn = Application.StartupPath + (Application.StartupPath?.EndsWith("\\") ?? false ? "\\" : String.Empty);
            
            //Kommen wir dann nochmal für die .exe. Die .exe hat die Parameter fn (Engine Pfad), fins (Installationspfad), log (logfile) und rsl (sprache) und optional silent
            List<string> startupArguments = new List<string> 
                {$"\"{dn}\"", $"\"{Application.ExecutablePath}\"", $"\"{Methoden.Logging.LogFilePfad?.GetFileName()}\"", $"\"{sprachkuerzel}\""};

            // The four quoted leading values are the startup directory, the engine executable
            // path, the log file name and the language code, in that order; the engine's own
            // arguments follow unquoted and unchanged.
            startupArguments.AddRange(args);

            string target = String.Join(" ", startupArguments.ToArray());
            
            Methoden.Logging.Log($"Setup-UI Startparameter: {target}");

            // The translation delegate passes null through unchanged; the stored path is the one
            // End later tries to delete.
            ExtractedUiPfad = Methoden.FileSystem.ExtractFileFromStream(uiStream,
                fileName, Methoden, s => s != null ? UebersetzungsHelper.Uebersetzung(s) : null, ExternesProduktHelper.ExtrahierenNichtMoeglich);

            if (Methoden.FileSystem.Exists(ExtractedUiPfad))
            {
                // The runas verb asks Windows to start the UI elevated.
                Process process= Methoden.StartProcess(new ProcessStartInfo
                {
                    FileName = ExtractedUiPfad?.NormalizedPath,
                    Verb = "runas",
                    Arguments = target
                });

                return ConnectWithUi(process);
            }
            return 1;
        }

        private void End()
        {
            // A UI file that stays locked is left behind after ten tries half a second apart.
            for (int versuch = 0; versuch < 10 && Methoden.FileSystem.Exists(ExtractedUiPfad); versuch++)
            {
                // There is no wait before the first attempt, so an unlocked file is removed at
                // once; the loop condition stops retrying as soon as the file is gone.
                if (versuch > 0)
                {
                    Thread.Sleep(500);
                }

                // Failures are swallowed so the next attempt can run, and the temp-file cleanup is
                // repeated on each attempt.
                try
                {
                    Methoden.FileSystem.TryToDeleteTempFiles();
                    Methoden.FileSystem.Delete(ExtractedUiPfad, null, null);
                    
                    Methoden.Logging.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Serves the UI one request per connection: it waits for a client, reads one message,
        /// handles it, answers on the same server stream and disconnects. Only the STOP query
        /// leaves the loop. The returned code is then the UI's exit code, or 0 if that code cannot
        /// be read.
        /// </summary>
        private int ConnectWithUi(Process uiProzess)
        {
            int exitCode = 0;

            NamedPipeServerStream pipeServer= Methoden.Pipes.Pipe.PipeServer;

            Methoden.Logging.Log("Starte Kommunikation von der Engine zur UI");
            while (true)
            {
                Methoden.Pipes.WaitForConnection(pipeServer);

                PipeModel pipeModel= Methoden.Pipes.Pipe.Read(pipeServer, Methoden, TestMode);

                // Messages whose payload type is not string are dropped, and the connection is
                // closed without a reply.
                if (pipeModel != null && pipeModel.Typ != typeof(string))
                {
                    Methoden.Logging.Log($"Befehl der UI nicht erkannt: {pipeModel.Typ}");
                    Methoden.Pipes.Disconnect(pipeServer);
                    continue;
                } 
                
                // A message with a name is an engine action, and the name must match an
                // EngineAktionen member. Enum.Parse throws on any other name; nothing here catches
                // it, so the loop ends and Start reports code 1.
                if (pipeModel != null && !String.IsNullOrEmpty(pipeModel.Name))
                {
                    EngineAktionen typ= (EngineAktionen)Enum.Parse(typeof(EngineAktionen), pipeModel.Name);
                    Methoden.Logging.Log($"Verarbeite Befehl: {pipeModel.Name}");

                    switch (typ)
                    {
                        case EngineAktionen.OeffneLizenzdatei:
                        {
                            Methoden.Logging.Log($"Öffne Lizenzdatei: {pipeModel.Objekt}");
                            // Licence files are looked up in the Payloads resource folder; no
                            // reply is written for this action.
                            OeffneDateiMitProzess("Payloads",pipeModel.Objekt.ToString());
                            break;
                        }
                        case EngineAktionen.EntpackePackageDatabase:
                        {
                            Methoden.Logging.Log($"Entpacke Package Database von Typ: {pipeModel.Objekt}");
                            EntpackePackageDatabase(pipeModel.Objekt.ToString());
                            break;
                        }
                        case EngineAktionen.EntfernePackageDatabase:
                        {
                            Methoden.Logging.Log($"Entferne Package Database von Typ: {pipeModel.Objekt}");
                            EntfernePackageDatabase(pipeModel.Objekt.ToString());
                            break;
                        }
                        case EngineAktionen.EntpackePayload:
                        {
                            Methoden.Logging.Log($"Entpacke Payload: {pipeModel.Objekt}");
                            EntpackePayloadUndSendePfadAnUi(pipeModel.Objekt.ToString());
                            break;
                        }
                        case EngineAktionen.SetzeInstallationspfadFuerProtokoll:
                        {
                            // Moves the log to the folder sent by the UI; this action sends no
                            // reply.
                            Methoden.Logging.SetzeLoggingOrdnerUndDateinamen(new ComparablePath(pipeModel.Objekt.ToString()), null);
                            break;
                        }
                        case EngineAktionen.EntpackeUninstaller:
                        {
                            Methoden.Logging.Log($"Entpacke Uninstaller");
                            EntpackeUninstallerUndSendePfadAnUi(new ComparablePath(pipeModel.Objekt.ToString()));
                            break;
                        }
                        case EngineAktionen.EntpackeStandardXml:
                        {
                            Methoden.Logging.Log($"Entpacke StandardXml");
                            EntpackeSetupPayloadUndSendePfadAnUi("Standard.xml");
                            break;
                        }
                        case EngineAktionen.EntpackeDbChecker:
                        {
                            Methoden.Logging.Log($"Entpacke DB-Checker");
                            EntpackeSetupPayloadUndSendePfadAnUi("DBChecker.exe");
                            break;
                        }
                        case EngineAktionen.SetzeTemppfadNeu:
                        {
                            Methoden.Logging.Log($"Setze TemppfadNeu");
                            // Changes the temp directory used by later extractions; no reply is
                            // sent.
                            Methoden.FileSystem.SetzeTempDateipfad(new ComparablePath(pipeModel.Objekt.ToString()));
                            break;
                        }
                    }
                }
                else if (pipeModel != null)
                {
                    // A message without a name is a plain query whose text sits in Objekt; it is
                    // echoed to the console before it is handled.
                    string abfrage = pipeModel.Objekt.ToString();

                    Methoden.ConsoleWriteLine(abfrage);

                    // STOP runs the installation cleanup and ignores any error from it, then waits
                    // for the UI process to exit and takes its exit code. The break skips the
                    // Disconnect below.
                    if (abfrage == "STOP")
                    {
                        try
                        {
                           Methoden.FileDatabase.CleanInstallation(Methoden.Logging.Log);
                            
                           Methoden.Logging.Log($"Beende Engine aufgrund von Befehl: {abfrage}"); 
                        }
                        catch
                        {
                        }

                        Methoden.ProcessWaitForExit(uiProzess);

                        try
                        {
                            exitCode = uiProzess.ExitCode;
                        }
                        catch (Exception)
                        {
                        }
                        
                        break;
                    }

                    Methoden.Logging.Log($"Verarbeite Befehl: {abfrage}");
                    

                    try
                    {
                        // An unknown query name is caught below and only logged, and the UI gets
                        // no reply.
                        HoleDatenAusEngineResourcen typ = 
                            (HoleDatenAusEngineResourcen) Enum.Parse(typeof(HoleDatenAusEngineResourcen), abfrage);
                        switch (typ)
                        {
                            case HoleDatenAusEngineResourcen.Setupinformationen:
                                Methoden.Logging.Log($"Hole Setupinformationen und sende an UI");
                                SendeSetupInformationenAnUi();
                                break;
                            case HoleDatenAusEngineResourcen.Setupuebersetzungen:
                                Methoden.Logging.Log($"Hole Setupübersetzungen und sende an UI");
                                SendeSetupUebersetzungenAnUi();
                                break;
                            case HoleDatenAusEngineResourcen.Icons:
                                Methoden.Logging.Log($"Hole Setupicons und sende an UI");
                                SendeSetupIconsAnUi();
                                break;
                            case HoleDatenAusEngineResourcen.Installationsverlaufsbilder:
                                Methoden.Logging.Log($"Hole Installationsverlaufsbilder und sende an UI");
                                SendeSetupInstallationsverlaufsbilderAnUi();
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        Methoden.Logging.Log($"Befehl nicht gefunden: {abfrage}");
                    }
                }

                // Closes the connection after each request so the next WaitForConnection can
                // accept the UI's following call.
                Methoden.Pipes.Disconnect(pipeServer);
            }
            return exitCode;
        }

        /// <summary>
        /// Parses the JSON request and deletes the package database it describes. The UI always
        /// gets a bool reply, which is false when parsing or deletion fails or throws.
        /// </summary>
        private void EntfernePackageDatabase(string extractModel)
        {
            bool wurdeEntfernt= false;

            try
            {
                ExtractPackageDatabase entpacken= Methoden.Json.ConvertString<ExtractPackageDatabase>(extractModel);
                if (entpacken != null)
                {
                    wurdeEntfernt = Methoden.FileDatabase.DeletePackageDatabase(entpacken, Methoden.Logging);
                }
                else
                {
                    Methoden.Logging.Log("Datei konnte via " + extractModel + " nicht entpackt werden.");
                }
            }
            catch (Exception e)
            {
                Methoden.Logging.Log("Fehler beim entfernen der Datenbank: " + e.Message);
            }
            
            Methoden.Pipes.Pipe.Write(wurdeEntfernt, Methoden, TestMode);
        }

        /// <summary>
        /// Follows the same reply rule as the removal: a bool is always written, and it is true
        /// only when the extraction reports success.
        /// </summary>
        private void EntpackePackageDatabase(string extractModel)
        {
            bool wurdeEntpackt= false;
            
            try
            {
                ExtractPackageDatabase entpacken= Methoden.Json.ConvertString<ExtractPackageDatabase>(extractModel);
                if (entpacken != null)
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    // The resource is chosen by package type, so a request with PackageTyp X reads
                    // IxveNor.Setup.Engine.X.db from the engine assembly.
                    string ressourcenName= $"IxveNor.Setup.Engine.{entpacken.PackageTyp}.db";
                    using Stream payloadStream = Methoden.Assembly.GetManifestResourceStream(executingAssembly, ressourcenName);
                    wurdeEntpackt = Methoden.FileDatabase.ExtractPackageDatabase(payloadStream, entpacken, Methoden.Logging);
                }
                else
                {
                    Methoden.Logging.Log("Datei konnte via " + extractModel + " nicht entpackt werden.");
                }
            }
            catch (Exception e)
            {
                Methoden.Logging.Log("Fehler beim entpacken der Datenbank: " + e.Message);
            }
            
            Methoden.Pipes.Pipe.Write(wurdeEntpackt, Methoden, TestMode);
        }

        /// <summary>
        /// Extracts the uninstaller from the setup information database to the path sent by the UI.
        /// The reply is tagged Uninstaller and always carries the requested path, even when the
        /// resource is missing or extraction throws, so the reply alone does not show success.
        /// </summary>
        private void EntpackeUninstallerUndSendePfadAnUi(ComparablePath pfad)
        {
            try
            {
                Assembly executingAssembly= Assembly.GetExecutingAssembly();

                using Stream setupinformationenDatenbank =
                    Methoden.Assembly.GetManifestResourceStream(executingAssembly,
                        "IxveNor.Setup.Engine.SetupInformationen.db");
                if (setupinformationenDatenbank == null)
                {
                    Methoden.Logging.Log("Setupeinstellungen nicht gefunden");
                }
                else
                {
                    Methoden.Logging.Log($"Entpacke Uninstaller aus Stream nach {pfad}");

                    Methoden.FileDatabase.ExtractUninstaller(setupinformationenDatenbank, pfad, Methoden.Logging);
                }
            }
            catch (Exception e)
            {
                Methoden.Logging.Exception($"Fehler beim Entpacken des Uninstallers: {e.Message}", e);
            }
            
            Methoden.Pipes.Pipe.Write("Uninstaller", pfad, Methoden, TestMode);
        }

        /// <summary>
        /// Writes nothing to the pipe itself and callers send the returned path. It extracts the
        /// standalone resource IxveNor.Setup.Engine.Payloads.&lt;name&gt; into the temp directory
        /// and returns the resulting path. When the resource is missing or an error is logged, it
        /// returns the path of an empty ComparablePath.
        /// </summary>
        private string EntpackeFilePayloadUndSendePfadAnUi(string name)
        {
            ComparablePath extractedPayloadPath = new ComparablePath();
            
            try
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();

                // Zuerst probieren wir als als Ressource einzeln
                using Stream payloadStream =
                    Methoden.Assembly.GetManifestResourceStream(executingAssembly,$"IxveNor.Setup.Engine.Payloads.{name}");
                if (payloadStream != null)
                {
                    extractedPayloadPath = Methoden.FileSystem.ExtractFileFromStream(payloadStream, 
                        Methoden.FileSystem.TempPath()?.Combine($"{name}"), Methoden, s => UebersetzungsHelper.Uebersetzung(s), ExternesProduktHelper.ExtrahierenNichtMoeglich);
                }
                else
                {
                    Methoden.Logging.Log($"Payload nicht als eigenständige Ressourcen gefunden: {name}");
                }
            }
            catch (Exception e)
            {
                Methoden.Logging.Log($"Error in Engine: {e.Message}");
            }

            return extractedPayloadPath?.NormalizedPath;
        }

        /// <summary>
        /// Used for fixed setup files such as Standard.xml and DBChecker.exe; the reply is tagged
        /// with that file name and carries the extracted path.
        /// </summary>
        private void EntpackeSetupPayloadUndSendePfadAnUi(string name)
        {
            string extractedPayloadPath = EntpackeFilePayloadUndSendePfadAnUi(name);
            Methoden.Pipes.Pipe.Write(name, extractedPayloadPath, Methoden, TestMode);
        }

        /// <summary>
        /// Handles a JSON ExtractPayload request in two stages. It first tries a standalone
        /// resource named after the file name alone. If that yields no path, it searches
        /// Payloads.db with the full FileName and extracts into the temp directory under the file
        /// name.
        /// </summary>
        private void EntpackePayloadUndSendePfadAnUi(string extractModel)
        {
            //Wir erhalten die ExtractPayload Klasse als JSon String
            ExtractPayload extract = Methoden.Json.ConvertString<ExtractPayload>(extractModel);

            string extractedPayloadPath= String.Empty;
            if (extract != null)
            {
                try
                {
                    
                // Only the file-name part of the requested path is used for the standalone
                // resource lookup.
                extractedPayloadPath= EntpackeFilePayloadUndSendePfadAnUi(extract.FileName?.GetFileName()?.NormalizedPath);

                    if (String.IsNullOrWhiteSpace(extractedPayloadPath))
                    {
                        Methoden.Logging.Log("Suche Payload in Payload Datenbank");

                        
                        Assembly executingAssembly= Assembly.GetExecutingAssembly();
                        using Stream payloadDatabaseStream = Methoden.Assembly.GetManifestResourceStream(executingAssembly, 
                        "IxveNor.Setup.Engine.Payloads.db");
                        ComparablePath extractedPayloadPath2 = Methoden.FileSystem.TempPath()?.Combine($"{extract.FileName?.GetFileName()}");
                        extractedPayloadPath= Methoden.FileDatabase.ExtractPayload(payloadDatabaseStream, extract.FileName, extractedPayloadPath2,
                            Methoden, s => UebersetzungsHelper.Uebersetzung(s), ExternesProduktHelper.ExtrahierenNichtMoeglich)?.NormalizedPath;

                        // An empty result from the database raises FileNotFoundException. The
                        // catch below only logs it, so the reply then carries an empty path.
                        if (String.IsNullOrEmpty(extractedPayloadPath))
                        {
                            throw new FileNotFoundException($"Payload konnte nicht entpackt werden: {extractedPayloadPath2}");
                        }
                    }
                }
                catch (Exception e)
                {
                    Methoden.Logging.Log($"Error in Engine: {e.Message}");
                }

                // The reply is tagged with the requested FileName and is written whether or not
                // the extraction succeeded.
                Methoden.Pipes.Pipe.Write(extract.FileName?.NormalizedPath, extractedPayloadPath, Methoden, TestMode);
            }
            else
            {
                Methoden.Logging.Log("Payload konnte via " + extractModel + " nicht entpackt werden.");
                // A request that cannot be parsed still gets a reply, with an empty tag and an
                // empty path.
                Methoden.Pipes.Pipe.Write(String.Empty, extractedPayloadPath, Methoden, TestMode);
            }
        }

        /// <summary>
        /// Copies a file from the given resource folder to the local application data folder and
        /// opens it with its associated program, then deletes the copy when that program exits.
        /// Errors are only logged, and nothing is written to the pipe.
        /// </summary>
        private void OeffneDateiMitProzess(string ressourceOrdner, string name)
        {
            try
            {
                // Any directory part of the request is dropped, so docs\licence.rtf becomes
                // licence.rtf, and both the resource name and the target use only that file name.
                string extractedFileName= Path.GetFileName(name);

                Assembly executingAssembly= Assembly.GetExecutingAssembly();

                using Stream payloadStream =
                    Methoden.Assembly.GetManifestResourceStream(executingAssembly,
                        $"IxveNor.Setup.Engine.{ressourceOrdner}.{extractedFileName}");
                if (payloadStream != null && !String.IsNullOrEmpty(extractedFileName))
                {
                    ComparablePath zielPfad =
                        Methoden.FileSystem.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)?.
                            Combine(extractedFileName);

                    // An older copy is removed first so the extraction writes a fresh file.
                    if (Methoden.FileSystem.Exists(zielPfad))
                    {
                        Methoden.FileSystem.Delete(zielPfad);
                    }

                    Methoden.FileSystem.ExtractFileFromStream(payloadStream, zielPfad, Methoden, 
                        s => UebersetzungsHelper.Uebersetzung(s), ExternesProduktHelper.ExtrahierenNichtMoeglich);

                    if (Methoden.FileSystem.Exists(zielPfad))
                    {
                        Methoden.Logging.Log($"Starte Datei: {zielPfad}");

                        Process process = Methoden.StartProcess(new ProcessStartInfo(zielPfad?.NormalizedPath)
                        {
                            UseShellExecute = true
                        });

                        // Exited is only raised when EnableRaisingEvents is set; the handler
                        // removes the copy once the opened program closes.
                        process.EnableRaisingEvents = true;
                        process.Exited += (a, e) =>
                        {
                            Methoden.FileSystem.Delete(zielPfad);
                        };
                    }
                }
            }
            catch (Exception e)
            {
                Methoden.Logging.Exception($"Error in Engine: {e.Message}", e);
            }
        }

        /// <summary>
        /// Reads all icons from the language-specific database and sends them tagged Icons; with
        /// Kuerzel DE the resource is IxveNor.Setup.Engine.Icons_DE.db. A missing resource is
        /// logged, and an empty list is still sent.
        /// </summary>
        private void SendeSetupIconsAnUi()
        {
            Assembly executingAssembly= Assembly.GetExecutingAssembly();
            string ressourcenName= $"IxveNor.Setup.Engine.Icons_{Setupinformationen.Sprachversion.Kuerzel}.db";

            List<Icon> iconItems=new List<Icon>();

            Methoden.Logging.Log("Beginne auslesen der Icons");
            using Stream iconDatabase = Methoden.Assembly.GetManifestResourceStream(executingAssembly, ressourcenName);
            if (iconDatabase != null)
            {
                IconFileDatabase iconFileDatabase = new IconFileDatabase(Methoden.Logging.Log);

                iconItems= iconFileDatabase.GetAllIcons(iconDatabase);
            }
            else
            {
                Methoden.Logging.Log($"Icons in Ressourcenpfad '{ressourcenName}' nicht in Ressourcen gefunden");
            }
            Methoden.Logging.Log($"Eingelesene Icons:");
            foreach (Icon icon in iconItems)
            {
                Methoden.Logging.Log(icon.Name);
            }
            Methoden.Pipes.Pipe.Write("Icons", iconItems, Methoden, TestMode);
        }

        /// <summary>
        /// Installer setups get the images from the language-specific progress database, grouped by
        /// string key and tagged Installationsverlauf. Any other setup kind gets the text
        /// Uninstaller under the same tag instead.
        /// </summary>
        private void SendeSetupInstallationsverlaufsbilderAnUi()
        {
            if (Setupinformationen is IInstallerSetup)
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                string ressourcenName = $"IxveNor.Setup.Engine.Installationsverlauf_{Setupinformationen.Sprachversion.Kuerzel}.db";

                Dictionary<string, List<InstallationsverlaufBild>> iconItems = null;

                using Stream iconDatabase =
                    Methoden.Assembly.GetManifestResourceStream(executingAssembly, ressourcenName);
                InstallationImagesFileDatabase iconFileDatabase = new InstallationImagesFileDatabase(Methoden.Logging.Log);

                iconItems = iconFileDatabase.GetAllImages(iconDatabase);

                // An empty result is only logged, and the empty dictionary is still sent.
                if (iconItems.Count == 0)
                {
                    Methoden.Logging.Log("Installationsverslaufsbilder nicht in Ressourcen gefunden");
                }
                Methoden.Pipes.Pipe.Write("Installationsverlauf", iconItems, Methoden, TestMode);
            }
            else
            {
                
                Methoden.Pipes.Pipe.Write("Installationsverlauf", "Uninstaller", Methoden, TestMode);
            }
        }

        /// <summary>
        /// Loads Setupinformationen from the embedded SetupInformationen.db and returns 0 on
        /// success, or 3 when the resource is missing or yields nothing. The installer and
        /// uninstaller checks that follow only log which kind was loaded.
        /// </summary>
        private int HoleSetupInformationen(Assembly assembly)
        {
            Methoden.Logging.Log("Ermittle Setupeinstellungen");
            
            int exitCode = 0;

            // A null assembly falls back to the engine assembly itself.
            assembly = assembly ?? Assembly.GetExecutingAssembly();
            using Stream setupinformationenDatenbank =
                Methoden.Assembly.GetManifestResourceStream(assembly, "IxveNor.Setup.Engine.SetupInformationen.db");
            if (setupinformationenDatenbank == null)
            {
                Methoden.Logging.Log("Setupeinstellungen nicht gefunden");
                exitCode = 3;
            }
            else
            {
                Methoden.Logging.Log("Lade Setupinformationen aus Stream");
                Setupinformationen = Methoden.FileDatabase.GetSetupinformationen(setupinformationenDatenbank);
       
                if (Setupinformationen == null)
                {
                    Methoden.ShowDialog("Setup-Informationen nicht gefunden", "Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);

                    Methoden.Logging.Log("Setupeinstellungen konnten nicht geladen werden");
                    exitCode = 3;
                }
                if (Setupinformationen is IInstallerSetup)
                {
                    Methoden.Logging.Log("Setup ist Installer");
                }
                
                if (Setupinformationen is IUninstallerSetup)
                {
                    Methoden.Logging.Log("Setup ist Uninstaller");
                }
            }

            return exitCode;
        }

        // PIPES
        private void SendeSetupInformationenAnUi()
        {
            // Sends the whole setup information object untagged, through the Write overload
            // without a name.
            Methoden.Pipes.Pipe.Write(Setupinformationen, Methoden, TestMode);
        }

        /// <summary>
        /// Sends the raw text of the embedded language XML tagged Sprachdatei. When the resource is
        /// missing nothing is written, so the UI gets no answer to this query.
        /// </summary>
        private void SendeSetupUebersetzungenAnUi()
        {
            Assembly executingAssembly= Assembly.GetExecutingAssembly();

            using Stream sprachressourcenXml = Methoden.Assembly.GetManifestResourceStream(executingAssembly,
                "IxveNor.Setup.Engine.SprachDatei.xml");
            if (sprachressourcenXml != null)
            {
                string sprachressourcenText = new StreamReader(sprachressourcenXml).ReadToEnd();
                
                Methoden.Pipes.Pipe.Write("Sprachdatei", sprachressourcenText, Methoden, TestMode);
            }   
        }
    }
}
