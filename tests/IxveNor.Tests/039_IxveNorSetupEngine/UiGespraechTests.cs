/*
 * Runs the setup engine's Run with the test acting as the UI at the other end of its named pipes.
 * The test asks for setup information, translations, icons and progress images, sends payload and
 * package database actions, then sends STOP, and checks the exit code and the log. Each request is
 * a Write on the test's Methoden followed by Antwort, which waits for the engine to connect and
 * reads one reply. MitUi serves a small compiled exe under the UI resource name and signals when
 * the engine reads it, which is the moment the test may start talking.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IxveNor.Setup.Engine;
using IxveNor.Setup.Engine.Enums;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.External;
using IxveNor.Setup.Share.Models.Serialisierung;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Tests.SetupShare;
using LiteDB;
using Xunit;

namespace IxveNor.Tests.SetupEngine
{
    /// <summary>
    /// The engine with its embedded sample definition, and this test as the UI at the other end of
    /// the pipes (the WPF UI can't run here).
    /// </summary>
    [Collection("SetupExternalMethods")]
    public class UiGespraechTests : SetupUmgebung
    {
        [Fact]
        public void EngineBeantwortetDieUiBisStopUndGibtDenExitcodeDerUiZurueck()
        {
            // The test-side pipes must exist before Run.Start, because every Frage and Aktion
            // writes and reads through them.
            Methoden.CreatePipes("IxveNorSetupPipe2", "IxveNorSetupPipe1");
            // Run has its own Methoden, with its log file engine.txt in the test folder, so the
            // log checked at the end is the engine's own.
            var run = new Run(new string[0]);
            run.Methoden.Logging.SetzeLoggingOrdnerUndDateinamen(Pfad("log"), new ComparablePath("engine.txt"));
            run.Methoden.FileSystem.SetzeTempDateipfad(Pfad("temp"));
            // The compiled UI does nothing but return 3.
            var ui = new MitUi(Hilfsprogramm.Kompiliere(Path.Combine(Ordner, "Ui.exe"), "static class Ui { static int Main() { return 3; } }"));
            run.Methoden.Assembly = ui;

            // Start blocks until the UI has ended, so it runs on a pool thread while the test
            // talks to the engine.
            var exitCode = System.Threading.Tasks.Task.Run(() => run.Start());
            // As the real UI, this side speaks only once the engine has its pipes and extracts the UI.
            Assert.True(ui.Extrahiert.Wait(60000));

            // Each reply is a PipeModel whose Objekt is JSON text, which the test converts with
            // its own Json.
            var setup = Methoden.Json.ConvertString<InstallerSetup>(Frage("Setupinformationen").Objekt.ToString());
            Assert.Equal("IxveNor Beispiel", setup.SetupName);
            Assert.Equal("de-DE", setup.Sprachversion.Kultur);
            var sprachdatei = Frage("Setupuebersetzungen");
            Assert.Equal("Sprachdatei", sprachdatei.Name);
            Assert.Contains("<VoraussetzungUeberschrift>", sprachdatei.Objekt.ToString());
            var icons = Methoden.Json.ConvertString<List<Icon>>(Frage("Icons").Objekt.ToString());
            // The names are sorted so the check does not depend on the order in which the engine
            // sends them.
            Assert.Equal(new[] { "kontakt.png", "kontakt_hover.png", "programm.png" }, icons.Select(x => x.Name).OrderBy(x => x));
            var bilder = Methoden.Json.ConvertString<Dictionary<string, List<InstallationsverlaufBild>>>(Frage("Installationsverlaufsbilder").Objekt.ToString());
            Assert.Single(bilder["de-DE"]);

            // No reply is read for the unknown command; the engine logs it, as the last assertion
            // checks.
            Methoden.Pipes.Pipe.Write("Unbekannt", Methoden);

            // An action sends the enum name together with the object serialized as JSON; for the
            // payload, the reply's Objekt is the path of the extracted file.
            var payload = Aktion(EngineAktionen.EntpackePayload, new ExtractPayload { FileName = new ComparablePath("Lizenz.txt") });
            Assert.Contains("Lizenzbedingungen", File.ReadAllText(payload.Objekt.ToString()));
            var packageDatenbank = new ExtractPackageDatabase { PackageTyp = "Programm", TempPfad = Pfad("temp") };
            // Extracting the package database writes temp.db into TempPfad, and its file storage
            // must hold the single file of the single package.
            Assert.Equal(true, Aktion(EngineAktionen.EntpackePackageDatabase, packageDatenbank).Objekt);
            using (var db = new LiteDatabase(Pfad("temp", "temp.db").NormalizedPath))
            {
                Assert.NotNull(db.FileStorage.FindById(setup.Packages.Single().ArchivInfo.Dateien.Single().FileIdentifier));
            }
            // Removal works only once: the second call reports false because nothing is left to
            // remove.
            Assert.Equal(true, Aktion(EngineAktionen.EntfernePackageDatabase, packageDatenbank).Objekt);
            Assert.Equal(false, Aktion(EngineAktionen.EntfernePackageDatabase, packageDatenbank).Objekt);

            // A UI file that can't be deleted is left behind instead of holding the engine.
            File.SetAttributes(Pfad("temp", "IxveNorInstaller.Ui.Exe").NormalizedPath, FileAttributes.ReadOnly);
            // STOP ends the conversation, and Start then returns the code for a UI that ended with
            // its own exit code.
            Methoden.Pipes.Pipe.Write("STOP", Methoden);
            Assert.True(exitCode.Wait(60000));
            Assert.Equal((int)ExitCodes.UiBeendetMitExitCode, exitCode.Result);
            Assert.Contains("Befehl nicht gefunden: Unbekannt", File.ReadAllText(Pfad("log", "engine.txt").NormalizedPath));
        }

        [Fact]
        public void EngineGibtEinenFehlerBeimStartDerUiAlsFehlerZurueck()
        {
            var run = new Run(new string[0]);
            run.Methoden.Logging.SetzeLoggingOrdnerUndDateinamen(Pfad("log"), new ComparablePath("engine.txt"));
            run.Methoden.FileSystem.SetzeTempDateipfad(Pfad("temp"));
            // Reading the UI from the engine's resources throws.
            run.Methoden.Assembly = new MitUi(null);

            // Start reports the failure as exit code 1 instead of throwing.
            var exitCode = run.Start();
            run.Methoden.Pipes.Pipe.PipeServer.Dispose();
            Assert.Equal(1, exitCode);
        }

        /// <summary>
        /// A query sends only its name, with no object, and waits for one reply.
        /// </summary>
        private PipeModel Frage(string abfrage)
        {
            Methoden.Pipes.Pipe.Write(abfrage, Methoden);
            return Antwort();
        }

        private PipeModel Aktion(EngineAktionen aktion, object objekt)
        {
            Methoden.Pipes.Pipe.Write(aktion.ToString(), Methoden.Json.Serialize(objekt), Methoden, false);
            return Antwort();
        }

        /// <summary>
        /// Each reply arrives on a new connection to the test's server: it waits for the engine,
        /// reads one message and disconnects so the next reply can connect. The STA thread with a
        /// 60-second limit makes a silent engine fail the test instead of hanging it.
        /// </summary>
        private PipeModel Antwort()
        {
            return Hilfsprogramm.ImEigenenThread(() =>
            {
                var server = Methoden.Pipes.Pipe.PipeServer;
                Methoden.Pipes.WaitForConnection(server);
                var antwort = Methoden.Pipes.Pipe.Read(server, Methoden, false);
                Methoden.Pipes.Disconnect(server);
                return antwort;
            }, 60);
        }

        /// <summary>
        /// Checks that the engine really carries the UI resource name MitUi intercepts, and that
        /// the resource is an assembly with the UI's name.
        /// </summary>
        [Fact]
        public void EngineTraegtDieSetupUi()
        {
            var uiPfad = Path.Combine(Ordner, "Ui.exe");
            using (var ui = typeof(Run).Assembly.GetManifestResourceStream("IxveNor.Setup.Engine.Assembly.IxveNor.Setup.Ui.exe"))
            using (var datei = File.Create(uiPfad))
            {
                ui.CopyTo(datei);
            }

            Assert.Equal("IxveNor.Setup.Ui", AssemblyName.GetAssemblyName(uiPfad).Name);
        }

        /// <summary>
        /// The engine's resources, with a stand-in for the Setup UI exe the engine carries (the WPF
        /// UI can't run here).
        /// </summary>
        private class MitUi : IAssembly
        {
            /// <summary>
            /// Every resource other than the UI, and every other method, goes to the normal
            /// AssemblyMethods.
            /// </summary>
            private readonly AssemblyMethods methoden = new AssemblyMethods();
            private readonly string uiPfad;

            public MitUi(string uiPfad) => this.uiPfad = uiPfad;

            public System.Threading.ManualResetEventSlim Extrahiert { get; } = new System.Threading.ManualResetEventSlim();

            public Stream GetManifestResourceStream(Assembly assembly, string name)
            {
                // Only the UI resource name is intercepted.
                if (name != "IxveNor.Setup.Engine.Assembly.IxveNor.Setup.Ui.exe")
                    return methoden.GetManifestResourceStream(assembly, name);
                // The event is set before the file is opened, so the test starts asking as soon as
                // the engine extracts the UI; with a null path the event is still set and OpenRead
                // then throws.
                Extrahiert.Set();
                return File.OpenRead(uiPfad);
            }

            public System.Type LoadAssembly(string pfad) => methoden.LoadAssembly(pfad);
            public StreamReader NewStreamReader(string pfad) => methoden.NewStreamReader(pfad);
            public MethodInfo GetMethodInfoFromDll(System.Type dll, string methodName) => methoden.GetMethodInfoFromDll(dll, methodName);
            public object CreateNewObjectOfType(System.Type dll) => methoden.CreateNewObjectOfType(dll);
            public object GetInvokeResult(MethodInfo info, object objekt, object[] parameter) => methoden.GetInvokeResult(info, objekt, parameter);
        }
    }
}
