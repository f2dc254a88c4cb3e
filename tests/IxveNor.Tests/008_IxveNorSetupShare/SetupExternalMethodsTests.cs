/*
 * Checks the setup's external methods against real resources: registry keys, INI files, a
 * zip-packed information file, HTTP downloads, named pipes between two method instances and
 * started processes. Each test uses the Methoden object and the paths (Pfad, Ordner) of the
 * SetupUmgebung base class. The Windows version test swaps Methoden.System for the Betriebssystem
 * fake to fix the reported version. TestServer serves the downloads over loopback, and Empfange
 * reads one pipe message on a task while the other side sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.External;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Serialisierung;
using IxveNor.Setup.Share.Models.Setup;
using Microsoft.Win32;
using Xunit;

namespace IxveNor.Tests.SetupShare
{
    public class SetupExternalMethodsTests : SetupUmgebung
    {
        /// <summary>
        /// A random suffix ("N" gives 32 hex digits without hyphens) keeps each test instance's key
        /// apart from other runs; Dispose removes it again.
        /// </summary>
        private readonly string schluessel = @"Software\IxveNorTest" + Guid.NewGuid().ToString("N");

        public override void Dispose()
        {
            // With false, a hive that never received the key does not throw. Both hives are
            // cleared because one test writes under LocalMachine.
            Registry.CurrentUser.DeleteSubKeyTree(schluessel, false);
            Registry.LocalMachine.DeleteSubKeyTree(schluessel, false);
            base.Dispose();
        }

        /// <summary>
        /// Both results read the value Installationspfad under HKCU: Existiert yields whether the
        /// key is there, Value yields the stored value.
        /// </summary>
        private XmlVariable RegistryVariable(string key, XmlVariable.RegKeySuche suche) =>
            new XmlVariable { Name = "Pfad", Root = "HKCU", Key = key, GesuchterWert = "Installationspfad", Result = suche };

        [Fact]
        public void RegistrywertSchreibenLesenUndAlsVariableErmitteln()
        {
            // Opened with both flags so the key can be written. The read below opens without them,
            // and a missing key then yields null.
            var instanz = Methoden.Registry.OpenKey(RegistryHive.CurrentUser, schluessel + @"\7", true, true);
            instanz.Write(SetupRegistryWert.Installationspfad, "/opt/ixvenor");
            // The type name decides what is stored: "DWORD" with the text "5" reads back as the
            // number 5, and "integer" with 1 reads back as 1.
            instanz.Write("Zaehler", "DWORD", "5");
            instanz.Write("NoModify", "integer", 1);

            var gelesen = Methoden.Registry.OpenKey(RegistryHive.CurrentUser, schluessel + @"\7");
            // The enum value was written under its name, so it reads back by nameof.
            Assert.Equal("/opt/ixvenor", gelesen.GetValue(nameof(SetupRegistryWert.Installationspfad)));
            Assert.Equal(5, gelesen.GetValue("Zaehler"));
            Assert.Equal(1, gelesen.GetValue("NoModify"));
            Assert.Null(Methoden.Registry.OpenKey(RegistryHive.CurrentUser, schluessel + @"\8"));

            var existiert = new List<XmlVariable> { RegistryVariable(schluessel + @"\7", XmlVariable.RegKeySuche.Existiert) };
            var fehlt = new List<XmlVariable> { RegistryVariable(schluessel + @"\8", XmlVariable.RegKeySuche.Existiert) };
            // Both variables are called Pfad and the missing key comes first. The expected result
            // shows that a miss does not end the lookup: the second entry supplies the value.
            var wert = new List<XmlVariable> { RegistryVariable(schluessel + @"\8", XmlVariable.RegKeySuche.Value), RegistryVariable(schluessel + @"\7", XmlVariable.RegKeySuche.Value) };
            Assert.True(existiert.ErmittleVariablenWert<bool>(existiert, Methoden));
            Assert.False(fehlt.ErmittleVariablenWert<bool>(fehlt, Methoden));
            Assert.Equal("/opt/ixvenor", wert.ErmittleVariablenWert<string>(wert, Methoden));
            // The condition compares the resolved variable with a quoted literal.
            Assert.True(InstallationsBedingung.BedingungErfuellt("Pfad = '/opt/ixvenor'", new List<XmlVariable> { RegistryVariable(schluessel + @"\7", XmlVariable.RegKeySuche.Value) }, Methoden));
        }

        [Fact]
        public void VerzeichnisvariableMitPunktImOrdnernamenBleibtDerOrdner()
        {
            // The dot in "24.1" must not be taken for a file extension; the variable still has to
            // resolve to the whole folder.
            var ordner = Directory.CreateDirectory(Path.Combine(Ordner, "IxveNor 24.1")).FullName;
            var variablen = new List<XmlVariable> { new XmlVariable("Ordner", ordner) { IstVerzeichnis = true } };

            // The result uses backslashes even where the path was built with "/".
            Assert.Equal(ordner.Replace("/", "\\"), variablen.ErmittleVariablenWert<string>(variablen, Methoden));
        }

        [Fact]
        public void SchluesselOhneBasisWirdUnterLocalMachineGeoeffnet()
        {
            // Written directly through Microsoft.Win32, so OpenSubKey without a hive has to find
            // it under LocalMachine.
            Registry.LocalMachine.CreateSubKey(schluessel + @"\7").Close();

            Assert.NotNull(Methoden.Registry.OpenSubKey(schluessel + @"\7"));
            Assert.Null(Methoden.Registry.OpenSubKey(schluessel + @"\8"));
        }

        /// <summary>
        /// Runs once with UnterstuetzteElsterVersion set and once with null, which becomes 0.0.0.0.
        /// </summary>
        [Theory]
        [InlineData("1.0.0.0")]
        [InlineData(null)]
        public void InstallationAusRegistryUndInformationsdatei(string elsterVersion)
        {
            var installationspfad = Pfad("programm");
            // The Setup folder has to exist before the archive can be saved into it.
            Directory.CreateDirectory(installationspfad.Combine("Setup").NormalizedPath);
            var informationen = new Installationsinformationen
            {
                Instanznummer = "7", Version = "5.1.2", UnterstuetzteElsterVersion = elsterVersion, Sprachversion = "DE",
                PackageInformationen = new List<PackageInfo> { new PackageInfo("Hauptprogramm", "Hauptprogramm", "5.1.2") { Installiert = true } }
            };
            // The information file is a zip archive whose single entry holds the XML-serialized
            // Installationsinformationen; version and packages come from there.
            using (var xml = new MemoryStream())
            using (var archiv = Methoden.Zip.CreateZipArchive())
            {
                new XmlSerializer(typeof(Installationsinformationen)).Serialize(xml, informationen);
                // Serialize leaves the position at the end, so rewinding lets the archive read the
                // XML from its start.
                xml.Position = 0;
                archiv.AddEntry("Setupinformationen.info", xml);
                archiv.Save(installationspfad.Combine("Setup", "Setupinformationen.info"));
            }

            // The registry holds only the path and the install date; the date text has the form
            // day.month.year hours:minutes:seconds.
            var key = Methoden.Registry.OpenKey(RegistryHive.CurrentUser, schluessel + @"\7", true, true);
            key.Write(SetupRegistryWert.Installationspfad, installationspfad.NormalizedPath);
            key.Write(SetupRegistryWert.Installationsdatum, "24.12.2020 13:05:00");

            var installation = new Installation(Methoden.Registry.OpenKey(RegistryHive.CurrentUser, schluessel + @"\7"), PaketTyp.Zip, Methoden);

            Assert.Equal("7", installation.Instanznummer);
            Assert.Equal("5.1.2", installation.Version);
            Assert.Equal(new DateTime(2020, 12, 24, 13, 5, 0), installation.Installationsdatum);
            Assert.Equal(installationspfad, installation.Installationspfad);
            Assert.Equal("Hauptprogramm", Assert.Single(installation.InstalliertePackagesInfos).Id);
            Assert.Equal(new Version(elsterVersion ?? "0.0.0.0"), installation.UnterstuetzteElsterVersion);
        }

        [Fact]
        public void IniDateiSchreibenUndLesen()
        {
            var ini = Pfad("einstellungen.ini");
            // A file that does not exist yet yields no sections rather than an error.
            Assert.Empty(Methoden.IniFile.HoleAbschnittNamen(ini));
            Assert.True(Methoden.IniFile.SchreibeIniDateiWert("SQLSERVER", "Name", "\"(local)\\INST\"", ini));
            Assert.True(Methoden.IniFile.SchreibeIniDateiWert("Pfade", "Daten", "/srv/daten", ini));
            // Writing the same key again replaces the value, so one entry remains and its quotes
            // are kept literally.
            Assert.True(Methoden.IniFile.SchreibeIniDateiWert("SQLSERVER", "Name", "\"\"", ini));

            Assert.Equal(new[] { "SQLSERVER", "Pfade" }, Methoden.IniFile.HoleAbschnittNamen(ini));
            // Lower-case section and key names still match, and a missing key returns the given
            // default.
            Assert.Equal("/srv/daten", Methoden.IniFile.HoleIniDateiWert("pfade", "daten", "leer", ini));
            Assert.Equal("leer", Methoden.IniFile.HoleIniDateiWert("Pfade", "Fehlt", "leer", ini));
            var eintrag = Assert.Single(Methoden.IniFile.HoleWerte("SQLSERVER", ini));
            Assert.Equal("\"\"", eintrag.Value);
            // A missing section yields null, not an empty set.
            Assert.Null(Methoden.IniFile.HoleWerte("Fehlt", ini));
        }

        [Fact]
        public void DateiHerunterladenMitFortschrittUndAbbruch()
        {
            // A fixed seed keeps the data the same on every run. 300000 bytes lets the server send
            // 100000 bytes first and the rest after that.
            var daten = new byte[300000];
            new Random(1).NextBytes(daten);
            using (var server = new TestServer(daten))
            {
                // The cast reaches StatusObjekt, Abgebrochen and the progress event, which the
                // interface does not offer.
                var download = (DownloadMethods)Methoden.Download;
                download.StatusObjekt = "Fenster";
                var fortschritte = new List<long>();
                var abbrechen = false;
                // The handler copies the local flag into Abgebrochen on every progress event, so
                // one handler serves both the full download and the cancelled one.
                download.DownloadFortschritt += (sender, e) =>
                {
                    Assert.Equal("Fenster", ((DownloadMethods)sender).StatusObjekt);
                    fortschritte.Add(e.TotalBytesToReceive);
                    ((DownloadMethods)sender).Abgebrochen = abbrechen;
                };

                Assert.True(download.DownloadDatei(server.Url + "datei.exe", Pfad("datei.exe"), (s, e) => { }));
                Assert.Equal(daten, File.ReadAllBytes(Pfad("datei.exe").NormalizedPath));
                Assert.NotEmpty(fortschritte);
                // TotalBytesToReceive equals 300000 because the server sends a Content-Length.
                Assert.All(fortschritte, x => Assert.Equal(daten.Length, x));

                abbrechen = true;
                // The langsam file stalls for 3 s after its first 100000 bytes. The progress event
                // in between sets Abgebrochen, so the call returns false.
                Assert.False(download.DownloadDatei(server.Url + "langsam.exe", Pfad("langsam.exe"), (s, e) => { }));
                Assert.True(download.Abgebrochen);

                abbrechen = false;
                // The flag is reset first, so this false comes from the 404 and leaves Fehler set.
                Assert.False(download.DownloadDatei(server.Url + "fehlt.exe", Pfad("fehlt.exe"), (s, e) => { }));
                Assert.NotNull(download.Fehler);
            }
        }

        [Fact]
        public void DateiOhneLaengenangabeWirdHeruntergeladen()
        {
            var daten = new byte[300000];
            new Random(2).NextBytes(daten);
            using (var server = new TestServer(daten))
            {
                // As the UI downloads an external product: first the size, then the file.
                Assert.Equal(0, Methoden.Download.GetFileSizeAsync(server.Url + "ohnelaenge.exe").Result);
                var fortschritte = new List<(int Gesamt, int Empfangen)>();
                // Progress arrives as (total, received), and the 20 s wait keeps a stuck download
                // from hanging the test.
                Assert.True(Methoden.Download.DownloadAsync(server.Url + "ohnelaenge.exe", new FileInfo(Pfad("ohnelaenge.exe").NormalizedPath), CancellationToken.None,
                    (gesamt, empfangen) => fortschritte.Add((gesamt, empfangen))).Wait(TimeSpan.FromSeconds(20)));

                Assert.Equal(daten, File.ReadAllBytes(Pfad("ohnelaenge.exe").NormalizedPath));
                // Although the server sent no length, the last report gives the total as the full
                // 300000 bytes.
                Assert.Equal((daten.Length, daten.Length), fortschritte.Last());
            }
        }

        [Fact]
        public void ZweiInstanzenTauschenPipeModelsInBeideRichtungenAus()
        {
            // A fresh name per run keeps these pipes apart from any others.
            var name = Guid.NewGuid().ToString("N");
            var engine = Methoden;
            var ui = NeueMethoden();
            // The names are crossed, so each side's writes reach the other side's server, which
            // Empfange reads from.
            engine.CreatePipes("Pipe1" + name, "Pipe2" + name);
            ui.CreatePipes("Pipe2" + name, "Pipe1" + name);
            try
            {
                Assert.Equal("Setupinformationen", Empfange(engine, () => ui.Pipes.Pipe.Write("Setupinformationen", ui)).Objekt);
                // A named message arrives with Name and Objekt split apart.
                var aktion = Empfange(engine, () => ui.Pipes.Pipe.Write(nameof(EngineAktionen.EntpackePayload), "Lizenz.rtf", ui, false));
                Assert.Equal((nameof(EngineAktionen.EntpackePayload), "Lizenz.rtf"), (aktion.Name, aktion.Objekt));

                var setup = new InstallerSetup { SetupName = "Beispiel" };
                // In the other direction the object arrives as JSON text, Typ records its type,
                // and ConvertString restores it.
                var antwort = Empfange(ui, () => engine.Pipes.Pipe.Write(setup, engine));
                Assert.Equal(typeof(InstallerSetup), antwort.Typ);
                Assert.Equal("Beispiel", ui.Json.ConvertString<InstallerSetup>(antwort.Objekt.ToString()).SetupName);

                var stop = Empfange(engine, () => ui.Pipes.Pipe.Write("STOP", ui, throwExceptionOnTimeout: false));
                Assert.Equal("STOP", stop.Objekt);
            }
            finally
            {
                // Disposed in finally so that a failed assertion does not leave the servers open.
                engine.Pipes.Pipe.PipeServer.Dispose();
                ui.Pipes.Pipe.PipeServer.Dispose();
            }
        }

        /// <summary>
        /// Reads one message as the engine's and the UI's reader do: connect, read, disconnect.
        /// </summary>
        private static PipeModel Empfange(ISetupExternalMethods empfaenger, Action senden)
        {
            var server = empfaenger.Pipes.Pipe.PipeServer;
            // The read task starts before the send, so the receiver is already waiting for the
            // connection when the other side writes.
            var lesen = Task.Run(() =>
            {
                empfaenger.Pipes.WaitForConnection(server);
                var model = empfaenger.Pipes.Pipe.Read(server, empfaenger, false);
                empfaenger.Pipes.Disconnect(server);
                return model;
            });
            senden();
            // The timeout turns a lost message into a failure instead of a hang.
            Assert.True(lesen.Wait(TimeSpan.FromSeconds(20)));
            return lesen.Result;
        }

        [Fact]
        public void WindowsversionMitMindestversionUndAusnahmen()
        {
            // The fake reports Windows 10.0.19045. A minimum of 6.1 passes, while build 22000 is
            // above 19045 and fails.
            Methoden.System = new Betriebssystem(new Version(10, 0, 19045));
            var windows7 = new Versionspruefung { Major = 6, Minor = 1 };
            Assert.True(Methoden.SetupCouldBeInstalled(new Windowsversion { Mindestversion = windows7 }));
            Assert.False(Methoden.SetupCouldBeInstalled(new Windowsversion { Mindestversion = new Versionspruefung { Major = 10, Minor = 0, Build = 22000 } }));
            // The minimum is met, but the exception for Major equal to 10 matches this system and
            // rejects it.
            Assert.False(Methoden.SetupCouldBeInstalled(new Windowsversion
            {
                Mindestversion = windows7,
                Versionsausnahmen = { new Versionspruefung { Major = 10, MajorCompareOperator = CompareOperator.Equal } }
            }));

            Methoden.System = new Betriebssystem(new Version(6, 0, 6002));
            // 6.0.6002 is below the 6.1 minimum, while a Windowsversion without a minimum accepts
            // any system.
            Assert.False(Methoden.SetupCouldBeInstalled(new Windowsversion { Mindestversion = windows7 }));
            Assert.True(Methoden.SetupCouldBeInstalled(new Windowsversion()));
        }

        [Fact]
        public void ProzessAusgabeWirdProtokolliertUndFehlstartGibtMinusEins()
        {
            var zeilen = new List<string>();
            // The return value is the process exit code, here 3, and each output line goes to the
            // callback.
            Assert.Equal(3, Methoden.StarteUndLoggeProzess(new System.Diagnostics.ProcessStartInfo("/bin/sh", "-c \"echo hallo; exit 3\""), (s, e) => zeilen.Add(s)));
            Assert.Contains("hallo", zeilen);
            // A program that cannot be started yields -1 instead of an exception.
            Assert.Equal(-1, Methoden.StarteUndLoggeProzess(new System.Diagnostics.ProcessStartInfo(Pfad("fehlt.exe").NormalizedPath), (s, e) => zeilen.Add(s)));
            Assert.True(Methoden.HatAdministratorRechte());
        }

        private class Betriebssystem : ISystem
        {
            private readonly Version version;
            public Betriebssystem(Version version) => this.version = version;
            /// <summary>
            /// Win32NT, together with the given version, is what the version check reads.
            /// </summary>
            public OperatingSystem GetOperatingSystem() => new OperatingSystem(PlatformID.Win32NT, version);
        }
    }

    /// <summary>
    /// Loopback HTTP server: "langsam" sends the first part and then stalls, "ohnelaenge" sends
    /// no length, anything unknown is 404.
    /// </summary>
    internal class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public TestServer(byte[] daten)
        {
            // Binding to port 0 lets the system pick a free port; it is read and released again so
            // that HttpListener can take it.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/";
            tcp.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // Each request runs on its own task, so the stalled langsam response does not hold up
            // other requests.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var kontext = listener.GetContext();
                    Task.Run(() => Antworte(kontext, daten));
                }
            });
        }

        public string Url { get; }

        private static void Antworte(HttpListenerContext kontext, byte[] daten)
        {
            try
            {
                var pfad = kontext.Request.Url.AbsolutePath;
                if (pfad == "/fehlt.exe")
                {
                    kontext.Response.StatusCode = 404;
                    kontext.Response.Close();
                    return;
                }
                // Chunked sending leaves out the Content-Length. Every other file gets its exact
                // length.
                if (pfad == "/ohnelaenge.exe") kontext.Response.SendChunked = true;
                else kontext.Response.ContentLength64 = daten.Length;
                // The first part is 100000 bytes, or the whole array when it is smaller.
                var teil = System.Math.Min(100000, daten.Length);
                kontext.Response.OutputStream.Write(daten, 0, teil);
                kontext.Response.OutputStream.Flush();
                if (pfad == "/langsam.exe") Thread.Sleep(3000);
                kontext.Response.OutputStream.Write(daten, teil, daten.Length - teil);
                kontext.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        public void Dispose()
        {
            // Closing stops the listener, which makes IsListening false.
            listener.Close();
        }
    }
}
