/*
 * Connects the setup UI to a separate engine process over named pipes and collects what the UI
 * needs before it is shown. The constructor checks admin rights and starts a background reader. It
 * then requests setup information, translations, icons and progress images in turn, blocking with
 * WaitUntil until the reply for each has been stored. Each reply is read by WaitToReadFromServer
 * and dispatched by WorkerComplete, which fills the matching property and restarts the reader.
 * Start parameters select silent, install-path or ini-driven runs. EndEngine sends STOP to the
 * engine and exits the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Build.Utilities;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Serialisierung;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.Models;
using IxveNor.Setup.Ui.Enums;
using IxveNor.Setup.Ui.Helper;
using WPFLocalizeExtension.Engine;
using IniDateiHelper = IxveNor.Setup.Ui.Helper.IniDateiHelper;
using StartParameterHelper = IxveNor.Setup.Share.Helper.StartParameterHelper;

namespace IxveNor.Setup.Ui.Models
{
    public class EngineBase
    {
        /// <summary>
        /// The same worker is reused for every read. WorkerComplete restarts it, so at most one
        /// read from the pipe is pending at a time.
        /// </summary>
        private BackgroundWorker Reader { get; set; }
        public ISetupExternalMethods Methoden { get; set; }
        public delegate void GetTextMessageHandler(string str);

        /// <summary>
        /// Raised from WorkerComplete with the text of every incoming message whose Typ is string,
        /// whatever its name.
        /// </summary>
        public event GetTextMessageHandler GetTextMessage;

        /// <summary>
        /// Stays null until a reply typed InstallerSetup or UninstallerSetup arrives. The
        /// constructor waits for it because later steps read Windowsversion, Sprachversion,
        /// SetupName and IstUninstallSetup.
        /// </summary>
        public InstallerSetup Setupinformationen { get; set; }

        public List<Icon> Icons { get; set; }

        public LaunchAction LaunchAction { get; set; }

        public Dispatcher CurrentDispatcher { get; set; }

        /// <summary>
        /// Holds the payload of any reply whose name is not Sprachdatei, Icons or
        /// Installationsverlauf. The blocking SendMessage overload clears it and waits until it is
        /// non-null again.
        /// </summary>
        public object SendMessageResult { get; set; }

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public List<string> SupportedDotNetFrameworkVersionen { get; set; }

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public ComparablePath SetupExePfad { get; }

        /// <summary>
        ///     Verzeichnis indem sich die SetupEngine befindet.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public ComparablePath SetupExeOrdner => SetupExePfad?.GetDirectoryName();

        public List<string> ZusaetzlicheStartparameter { get; set; }

        public bool MitSilentParamaterGestartet { get; set; }

        public bool MitInstallationsPfadParamterGestartet { get; set; }

        public ComparablePath InstallationsPfadParamter { get; set; }

        public bool MitIniDateiEinstellungenGestartet { get; set; }

        /// <summary>
        /// True as soon as any one of the three start-parameter flags is set, for example when only
        /// /silent was given.
        /// </summary>
        public bool AutomatischeInstallation => MitIniDateiEinstellungenGestartet
                                                || MitInstallationsPfadParamterGestartet || MitSilentParamaterGestartet;

        public IniFileContent IniDateiEinstellungen { get; set; }

        public Dictionary<string, List<InstallationsverlaufBild>> Installationsverlauf { [SuppressMessage("Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces")] get; set; }

        /// <summary>
        /// Set only in the constructor, and passed to every pipe write and read.
        /// </summary>
        public bool TestMode { get; }

        /// <summary>
        /// Leaves Methoden and all other state unset, so they must be assigned before any method
        /// that uses the pipes is called.
        /// </summary>
        public EngineBase()
        { }

        public EngineBase(ISetupExternalMethods externalMethods, LaunchAction launchAction, Dispatcher currentDispatcher, ComparablePath engineExePfad, List<string> args)
        {
            // Checked first so the flag is already set for every pipe write that follows.
            if (StartParameterHelper.TestModusAktiv(args))
            {
                MessageBox.Show("Testmodus aktiv", "Achtung", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                TestMode = true;
            }

            SetupExePfad = engineExePfad;
            LaunchAction = launchAction;
            CurrentDispatcher = currentDispatcher;
            Methoden = externalMethods;
            Methoden.Logging.Log("Starte Kommunikation von der UI zur Engine");
            // The pipes must exist before the STOP write in the admin check and before the reader
            // starts.
            Methoden.CreatePipes("IxveNorSetupPipe2", "IxveNorSetupPipe1");

            // Without admin rights the engine is told to stop, the working directory is reset and
            // the process exits with NoAdmin. The null-conditional guards the case where no pipe
            // was created.
            if (!externalMethods.HatAdministratorRechte())
            {
                externalMethods.Logging.Log("Nutzer besitzt keine Admin-Rechte in UI");
                externalMethods.ShowDialog(@"Keine Administratorrechte vorhanden!", @"Error",
                                           System.Windows.Forms.MessageBoxButtons.OK,
                                           System.Windows.Forms.MessageBoxIcon.Error);
                Methoden.Pipes.Pipe?.Write("STOP", Methoden, TestMode);
                Program.SetzeArbeitsverzeichnisZurueck();
                externalMethods.ExitEnvironment((int)ExitCodes.NoAdmin);
                return;
            }

            // The reader is wired and started before the first request, so the reply can be read.
            Reader = new BackgroundWorker();
            externalMethods.BackgroundWorker.DoWork(Reader, WaitToReadFromServer);
            externalMethods.BackgroundWorker.RunComplete(Reader, WorkerComplete);
            externalMethods.BackgroundWorker.RunAsync(Reader);

            Methoden.Logging.Log("Fordere Setupinformationen an");
            // Each request is followed by a wait on the property that its reply fills, which keeps
            // the requests strictly in order.
            SendMessage("Setupinformationen");
            externalMethods.WaitUntil(() => Setupinformationen != null);
            Methoden.Logging.Log("Setupinformationen empfangen");

            // On an unsupported Windows version, a silent run shuts down without asking. Otherwise
            // the user decides, and answering No shuts down.
            if (!Methoden.SetupCouldBeInstalled(Setupinformationen.Windowsversion))
            {
                if (StartParameterHelper.IsSilent(args))
                {
                    Shutdown(Methoden);
                    return;
                }

                if (!ShowShutDownDialog(Methoden, "Windowsversion wird nicht unterstützt", "Eine Installation kann wahrscheinlich auf dieser Windowsversion nicht korrekt ausgeführt werden.\r\nSind Sie sicher, dass Sie das Setup fortsetzen wollen?"))
                {
                    return;
                }
            }

            // Overrides the launch action passed in. This must happen before AddTranslations and
            // the Icons request, because both the translation merge and the Icons reply handling
            // check for Uninstall.
            if (Setupinformationen.IstUninstallSetup || StartParameterHelper.IsUninstall(args))
            {
                LaunchAction = LaunchAction.Uninstall;
            }
            else
            {
                LaunchAction = LaunchAction.Install;
            }

            Methoden.Logging.Log("Fordere Übersetzungen an");
            SendMessage("Setupuebersetzungen");
            // Waits until the reply handling has loaded at least one language into
            // Sprachverzeichnis.
            externalMethods.WaitUntil(() => UebersetzungsHelper.Sprachverzeichnis.Any());
            SprachenHelper.Spracherkennung(this, currentDispatcher.Thread.CurrentCulture);
            AddTranslations(Setupinformationen.Packages, Setupinformationen.ExternePackages, Setupinformationen.DummyPackages);

            LocalizeDictionary.Instance.DefaultProvider = new LocalizationProvider();
            LocalizeDictionary.Instance.Culture = AnzeigeKultur;

            Methoden.Logging.Log("Fordere Icons an");
            SendMessage("Icons");
            externalMethods.WaitUntil(() => Icons != null);

            // Runs after Setupinformationen is known because the ini path is built from SetupName
            // and Sprachversion. It may throw ArgumentException out of the constructor.
            LiesStartParameter(args);

            SupportedDotNetFrameworkVersionen = ToolLocationHelper.GetSupportedTargetFrameworks().ToList();
            Methoden.Logging.Log("Das Systen unterstützt folgende Frameworks:");
            foreach (var fwv in SupportedDotNetFrameworkVersionen)
            {
                Methoden.Logging.Log(fwv);
            }

            // Progress images and the restart check apply only to setups that are not uninstall
            // setups.
            if (!Setupinformationen.IstUninstallSetup)
            {
                Methoden.Logging.Log("Fordere Installationsverlaufsbilder an");

                SendMessage("Installationsverlaufsbilder");
                externalMethods.WaitUntil(() => Installationsverlauf != null);

                if (PruefeNeustart())
                {
                    Methoden.Logging.Log("Neustart erforderlich");
                }
            }
        }

        /// <summary>
        /// Fire-and-forget: any reply is handled later by WorkerComplete.
        /// </summary>
        public void SendMessage(string message)
        {
            Methoden.Pipes.Pipe.Write(message, Methoden, TestMode);
        }

        /// <summary>
        /// A ComparablePath is replaced by its NormalizedPath string before it is written.
        /// </summary>
        public virtual void SendMessage(string message, object objekt)
        {
            if (objekt is ComparablePath path)
            {
                objekt = path.NormalizedPath;
            }

            Methoden.Pipes.Pipe.Write(message, objekt, Methoden, TestMode);
        }

        /// <summary>
        /// Blocking request. The result is cleared first so an older payload is not taken as the
        /// answer. The method then waits until WorkerComplete's default branch stores a non-null
        /// payload and hands it to resultFunc; resultFunc's return value is discarded.
        /// </summary>
        public void SendMessage(string message, object objekt, Func<object, object> resultFunc)
        {
            SendMessageResult = null;

            if (objekt is ComparablePath path)
            {
                objekt = path.NormalizedPath;
            }

            Methoden.Pipes.Pipe.Write(message, objekt, Methoden, TestMode);
            Methoden.WaitUntil(() => SendMessageResult != null);
            resultFunc.Invoke(SendMessageResult);
        }

        /// <summary>
        /// Falls back to de-DE when Kultur is null or empty; otherwise it uses the culture with
        /// that name, for example "en-US". An unknown name makes the CultureInfo constructor throw.
        /// </summary>
        public CultureInfo StandardKultur
        {
            get
            {
                string kultur = Setupinformationen.Sprachversion.Kultur;
                return string.IsNullOrEmpty(kultur) ? new CultureInfo("de-DE") : new CultureInfo(kultur);
            }
        }

        public CultureInfo AnzeigeKultur { get; set; }

        public ExitCodes ExitCode { get; set; }


        /// <summary>
        /// Sends STOP, resets the working directory, then exits with ExitCode cast to short.
        /// Nothing after this call is expected to run.
        /// </summary>
        public virtual void EndEngine()
        {
            Methoden.Pipes.Pipe.Write("STOP", Methoden, TestMode);
            Program.SetzeArbeitsverzeichnisZurueck();
            Methoden.ExitEnvironment((short) ExitCode);
        }

        /// <summary>
        /// Adds display-name and description entries to every language in Sprachverzeichnis. Keys
        /// are built as "&lt;Typ&gt;Name" and "&lt;Typ&gt;Beschreibung" for packages, and as
        /// "&lt;Name&gt;Name" and "&lt;Name&gt;Beschreibung" for external and dummy products. A key
        /// that already exists is never overwritten, so the first source wins.
        /// </summary>
        protected void AddTranslations(List<PackageEinstellungen> packages, List<ExternesProdukt> externePackages, List<DummyProdukt> dummyPackages)
        {
            foreach (var sprachversion in UebersetzungsHelper.Sprachverzeichnis)
            {
                if (packages != null)
                {
                    foreach (var package in packages)
                    {
                        AddPackageTranslation(package.Einstellungen.Anzeigenamen, sprachversion, package.Typ + "Name");
                        AddPackageTranslation(package.Einstellungen.Beschreibungen, sprachversion, package.Typ + "Beschreibung");
                    }
                }

                if (externePackages != null)
                {
                    foreach (var externes in externePackages)
                    {
                        AddPackageTranslation(externes.Anzeigenamen, sprachversion, externes.Name + "Name");
                        AddPackageTranslation(externes.Beschreibungen, sprachversion, externes.Name + "Beschreibung");
                    }
                }

                if (dummyPackages != null)
                {
                    foreach (var dummyPackage in dummyPackages)
                    {
                        AddPackageTranslation(dummyPackage.Anzeigenamen, sprachversion, dummyPackage.Name + "Name");
                        AddPackageTranslation(dummyPackage.Beschreibungen, sprachversion, dummyPackage.Name + "Beschreibung");
                    }
                }
            }

            // For uninstalls, the package settings stored in the file database are appended; a
            // non-null list passed in is extended in place. All packages are then translated
            // again, so only keys still missing are added.
            if (LaunchAction == LaunchAction.Uninstall)
            {
                if (packages == null) { packages = new List<PackageEinstellungen>(); }

                packages.AddRange(Methoden.FileDatabase.LoadSetupinformationenPackageEinstellungen(Methoden.Logging));

                foreach (var sprachversion in UebersetzungsHelper.Sprachverzeichnis)
                {
                    foreach (var package in packages)
                    {
                        AddPackageTranslation(package.Einstellungen.Anzeigenamen, sprachversion, package.Typ + "Name");
                        AddPackageTranslation(package.Einstellungen.Beschreibungen, sprachversion, package.Typ + "Beschreibung");
                    }
                }

                // Shares Name and Beschreibung entries across languages with the same prefix. For
                // example, entries of "de-DE" are copied into "de-AT" wherever that key is still
                // missing there. toCopy is materialised first because the target dictionaries
                // change inside the loop.
                foreach (var sprachversion in UebersetzungsHelper.Sprachverzeichnis)
                {
                    var start = sprachversion.Key.Split('-')[0];
                    var ids = UebersetzungsHelper.Sprachverzeichnis.Keys.Where(x => x?.StartsWith(start) == true && x != sprachversion.Key);
                    var toCopy = sprachversion.Value.Where(x => x.Key?.EndsWith("Name") == true || x.Key?.EndsWith("Beschreibung") == true).ToList();

                    foreach (var id in ids)
                    {
                        foreach (var keyValue in toCopy)
                        {
                            var compare = UebersetzungsHelper.Sprachverzeichnis[id];

                            if (!compare.ContainsKey(keyValue.Key))
                            {
                                compare.Add(keyValue.Key, keyValue.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The list pairs a language key with a text. Only an entry whose key equals the language
        /// key exactly is added, and only if the target key is still free. A null list or no
        /// matching language adds nothing.
        /// </summary>
        private void AddPackageTranslation(List<KeyValuePair> beschreibungen, KeyValuePair<string, Dictionary<string, string>> sprachversion, string key)
        {
            if (beschreibungen == null) { return; }

            foreach (var beschreibung in beschreibungen)
            {
                if (sprachversion.Key == beschreibung.Key && !sprachversion.Value.ContainsKey(key))
                {
                    sprachversion.Value.Add(key, beschreibung.Value);
                }
            }
        }

        /// <summary>
        /// Runs after every read. A result that is not a PipeModel skips dispatch, but the reader
        /// is still restarted.
        /// </summary>
        private void WorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            var pipeModel = e.Result as PipeModel;

            if (pipeModel != null)
            {
                switch (pipeModel.Name)
                {
                    case "Sprachdatei":
                        // The language file text is re-encoded as UTF-8 into a stream for the
                        // language helper.
                        SprachenHelper.HoleSprachVerzeichnis(new MemoryStream(Encoding.UTF8.GetBytes(pipeModel.Objekt.ToString())));
                        break;


                    case "Icons":
                        Icons = Methoden.Json.ConvertString<List<Icon>>(pipeModel.Objekt.ToString());

                        // For uninstalls, icons from the file database are added only when no icon
                        // with the same name is already in the list.
                        if (LaunchAction == LaunchAction.Uninstall)
                        {
                            // ReSharper disable once PossibleMultipleEnumeration
                            foreach (var icon in Methoden.FileDatabase.LoadSetupinformationenIcons(Methoden.Logging))
                            {
                                // ReSharper disable once PossibleMultipleEnumeration
                                if (Icons.All(x => x.Name != icon.Name))
                                {
                                    // ReSharper disable once PossibleMultipleEnumeration
                                    Icons.Add(icon);
                                }
                            }
                        }

                        break;

                    case "Installationsverlauf":
                        Installationsverlauf = Methoden.Json.ConvertString<Dictionary<string, List<InstallationsverlaufBild>>>(pipeModel.Objekt.ToString());
                        break;

                    default:
                        SendMessageResult = pipeModel.Objekt;
                        break;
                }

                // These type checks run independently of the name switch. A reply with an
                // unrecognised name and type InstallerSetup both sets SendMessageResult and
                // replaces Setupinformationen.
                if (pipeModel.Typ == typeof(string)) { GetTextMessage?.Invoke(pipeModel.Objekt?.ToString()); }
                if (pipeModel.Typ == typeof(InstallerSetup)) { Setupinformationen = Methoden.Json.ConvertString<InstallerSetup>(pipeModel.Objekt.ToString()); }
                if (pipeModel.Typ == typeof(UninstallerSetup)) { Setupinformationen = new InstallerSetup(Methoden.Json.ConvertString<UninstallerSetup>(pipeModel.Objekt.ToString())); }
            }

            // Restarting keeps one read pending. Without this, later replies would never be read
            // and the WaitUntil calls waiting on them would not end.
            Methoden.BackgroundWorker.RunAsync(Reader);
        }

        /// <summary>
        /// Runs on the worker thread. It waits for the engine to connect, reads exactly one message
        /// into e.Result for WorkerComplete, then disconnects so the next run can accept a new
        /// connection.
        /// </summary>
        private void WaitToReadFromServer(object sender, DoWorkEventArgs e)
        {
            var server = Methoden.Pipes.Pipe.PipeServer;
            Methoden.Pipes.WaitForConnection(server);
            e.Result = Methoden.Pipes.Pipe.Read(server, Methoden, TestMode);
            Methoden.Pipes.Disconnect(server);
        }

        /// <summary>
        /// Acts only when a restart is required and the action is Install. If the user answers Yes,
        /// the restart is started with a fallback message and EndEngine as callback, and the method
        /// returns true; every other path returns false.
        /// </summary>
        private bool PruefeNeustart()
        {
            if (Methoden.NeustartErforderlich() && LaunchAction == LaunchAction.Install)
            {
                var result = Methoden.ShowDialog(UebersetzungsHelper.Uebersetzung("NeustartModalWindowText"), "IxveNor Setup", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    Methoden.FuehreNeustartAus(UebersetzungsHelper.Uebersetzung("NeustartModalWindowTextNichtMoeglich"), EndEngine);

                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Keeps all arguments except /silent, /i and install-path ones, compared
        /// case-insensitively, and lower-cases them. For example, ["/silent", "/Foo"] gives
        /// ["/foo"].
        /// </summary>
        private void LiesStartParameter(List<string> args)
        {
            ZusaetzlicheStartparameter = args
                .Where(a => !string.Equals($"/{StartParameter.Silent}", a, StringComparison.InvariantCultureIgnoreCase))
                // Diese beiden Parameter werden in der Engine verarbeitet
                .Where(a => !string.Equals("/i", a, StringComparison.InvariantCultureIgnoreCase)
                            && !StartParameterHelper.WaehleInstallationspfad(a))
                .Select(a => a.ToLower()).ToList();

            MitSilentParamaterGestartet = StartParameterHelper.IsSilent(args);

            if (MitSilentParamaterGestartet)
            {
                Methoden.Logging.Log("Parameter \"/silent\" gefunden: Stille Installation wird durchgeführt");
            }

            // Only the first install-path argument matters. The path itself is extracted from the
            // whole argument array.
            foreach (var arg in args)
            {
                if (StartParameterHelper.WaehleInstallationspfad(arg))
                {
                    MitInstallationsPfadParamterGestartet = true;
                    InstallationsPfadParamter = StartparameterHelper.HoleInstallPath(args.ToArray());
                    Methoden.Logging.Log($"Parameter \"/installpath\" gefunden: Die Installation wird im Ordner \"{InstallationsPfadParamter}\" durchgeführt");
                    break;
                }
            }

            MitIniDateiEinstellungenGestartet = args.Contains("/i", StringComparer.InvariantCultureIgnoreCase);
            if (MitIniDateiEinstellungenGestartet)
            {
                Methoden.Logging.Log("Parameter \"/i\" gefunden: Die Installation wird mit Einstellungen aus der Inistialisierungsdatei durchgeführt");
            }

            // Install path and ini settings exclude each other, so the combination is logged and
            // rejected with ArgumentException.
            if (MitInstallationsPfadParamterGestartet && MitIniDateiEinstellungenGestartet)
            {
                Methoden.Logging.Log("Der Paramater /installPath darf nicht zusammen mit dem Parameter /i verwendet werden.");
                throw new ArgumentException($"Der Paramater /installPath darf nicht zusammen mit dem Parameter /i verwendet werden.");
            }

            if (MitIniDateiEinstellungenGestartet)
            {
                // The ini file must resolve to a non-empty path that exists; otherwise
                // ArgumentException is thrown before any settings are read.
                var iniPath = HoleIniDateipfad(SetupExePfad, Setupinformationen.SetupName, Setupinformationen.Sprachversion.Kuerzel);
                if (string.IsNullOrWhiteSpace(iniPath?.NormalizedPath)
                    || !Methoden.FileSystem.Exists(iniPath, null))
                {
                    Methoden.Logging.Log($"Ini-Datei \"{iniPath}\" nicht gefunden.");
                    throw new ArgumentException($"Ini-Datei \"{iniPath}\" nicht gefunden.");
                }

                IniDateiEinstellungen = IniDateiHelper.LiesIniDatei(iniPath, this);
            }
        }

        /// <summary>
        /// Returns an empty path when the exe path is missing. Otherwise the file sits next to the
        /// exe and is named "&lt;SetupName&gt;_&lt;language&gt;.ini", where language "D" is mapped
        /// to "DE". For example, Produkt with Kuerzel "D" gives Produkt_DE.ini.
        /// </summary>
        private static ComparablePath HoleIniDateipfad(ComparablePath exeStartPfad, string setupBasisName, string sprachversion)
        {
            if (string.IsNullOrWhiteSpace(exeStartPfad?.NormalizedPath))
            {
                return new ComparablePath();
            }

            var iniSprache = sprachversion == "D" ? "DE" : sprachversion;
            var path = exeStartPfad?.GetDirectoryName();
            var iniDateiName = $"{setupBasisName}_{iniSprache}.ini";

            return path.Combine(iniDateiName);
        }

        /// <summary>
        /// Invokes through the dispatcher of the calling thread, so the dialog runs synchronously
        /// there. Only an explicit No shuts down and returns false; Yes or no result continues the
        /// setup.
        /// </summary>
        private bool ShowShutDownDialog(ISetupExternalMethods methoden, string dialogCaption, string dialogText)
        {
            var result = System.Windows.Forms.DialogResult.None;

            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                result = methoden.ShowDialog(
                                             dialogText,
                                             dialogCaption,
                                             System.Windows.Forms.MessageBoxButtons.YesNo,
                                             System.Windows.Forms.MessageBoxIcon.Warning);

                return;
            });

            if (result == System.Windows.Forms.DialogResult.No)
            {
                Shutdown(methoden);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Temp files are removed and the log is flushed before EndEngine, because EndEngine exits
        /// the process.
        /// </summary>
        private void Shutdown(ISetupExternalMethods methoden)
        {
            methoden.FileSystem.TryToDeleteTempFiles();
            methoden.Logging.Log("Schliesse Setup-UI.");
            methoden.Logging.Flush();
            EndEngine();
        }
    }
}
