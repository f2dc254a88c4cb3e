/*
 * Runs the engine's installation of required external products end to end. Each test compiles the
 * installer source at run time, then either serves it from a local TestServer or embeds it as a
 * resource, and calls InstalliereExternesProdukt on a background STA thread with a time limit. The
 * product's own variable makes its condition true, so an installation is attempted every time. The
 * file it leaves and the returned exit code show the outcome. A failed download and a non-zero
 * installer exit are mapped to the engine's ExitCodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IxveNor.Setup.Engine;
using IxveNor.Setup.Engine.Enums;
using IxveNor.Setup.Engine.Helper;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Tests.SetupShare;
using Xunit;

namespace IxveNor.Tests.SetupEngine
{
    /// <summary>
    /// Prerequisites as the engine installs them before the UI: the installer leaves a file named by
    /// its install command and ends with the code given after it.
    /// </summary>
    [Collection("SetupExternalMethods")]
    public class VoraussetzungenTests : SetupUmgebung
    {
        /// <summary>
        /// a[0] is the file to write and a[1] the exit code. Both come from InstallCommand.
        /// </summary>
        private const string Installer = "static class Installer { static int Main(string[] a) { System.IO.File.WriteAllText(a[0], \"installiert\"); return int.Parse(a[1]); } }";

        [Fact]
        public void HeruntergeladenesUndEingebettetesProduktWerdenMitFensterInstalliert()
        {
            var installer = File.ReadAllBytes(Hilfsprogramm.Kompiliere(Path.Combine(Ordner, "Installer.exe"), Installer));
            // The resource name carries the engine's Archives prefix. The product refers to it
            // only by the short name Voraussetzung.exe.
            var archivDatei = Path.Combine(Ordner, "IxveNor.Setup.Engine.Archives.Voraussetzung.exe");
            File.WriteAllBytes(archivDatei, installer);
            // The dll carries the installer bytes as a resource named after archivDatei's file
            // name. The dll is loaded so the engine can read that resource from it.
            var archive = Assembly.LoadFrom(Hilfsprogramm.Kompiliere(Path.Combine(Ordner, "Archive.dll"), "class Archive { }", archivDatei));
            var run = NeueEngine();

            using (var server = new TestServer(installer))
            {
                // false runs the installation with a window, which must be destroyed afterwards.
                Assert.Equal(0, Installiere(run, Produkt("Heruntergeladen", 0, downloadUrl: server.Url + "installer.exe"), archive, false));
            }
            Assert.Equal(0, Installiere(run, Produkt("Eingebettet", 0, quellpfad: "Voraussetzung.exe"), archive, false));

            Assert.True(File.Exists(Path.Combine(Ordner, "Heruntergeladen.txt")));
            Assert.True(File.Exists(Path.Combine(Ordner, "Eingebettet.txt")));
            Assert.True(run.FensterMethoden.IstZerstoert);
        }

        [Fact]
        public void FehlgeschlagenerDownloadUndFehlgeschlageneInstallationGebenIhrenExitcode()
        {
            var installer = File.ReadAllBytes(Hilfsprogramm.Kompiliere(Path.Combine(Ordner, "Installer.exe"), Installer));
            var run = NeueEngine();

            using (var server = new TestServer(installer))
            {
                // The server has no fehlt.exe, so the download fails, nothing runs and no file
                // appears.
                Assert.Equal((int)ExitCodes.DownloadFehler, Installiere(run, Produkt("Fehlt", 0, downloadUrl: server.Url + "fehlt.exe"), null, true));
                // The installer runs and writes its file but returns 5, which the engine reports
                // as ProduktInstallationFehler.
                Assert.Equal((int)ExitCodes.ProduktInstallationFehler, Installiere(run, Produkt("Fehler", 5, downloadUrl: server.Url + "installer.exe"), null, true));
            }
            Assert.False(File.Exists(Path.Combine(Ordner, "Fehlt.txt")));
            Assert.True(File.Exists(Path.Combine(Ordner, "Fehler.txt")));
        }

        private Run NeueEngine()
        {
            var run = new Run(new string[0]);
            run.Methoden.Logging.SetzeLoggingOrdnerUndDateinamen(Pfad("log"), new ComparablePath("engine.txt"));
            run.Methoden.FileSystem.SetzeTempDateipfad(Pfad("temp"));
            return run;
        }

        private ExternesProdukt Produkt(string name, int exitCode, string downloadUrl = null, string quellpfad = null)
        {
            return new ExternesProdukt
            {
                Name = name,
                MussInstalliertSein = true,
                Variablen = new List<XmlVariable> { new XmlVariable("Vorhanden", "false") },
                Bedingung = "$Vorhanden$ = 'false'",
                DownloadUrl = downloadUrl,
                Quellpfad = quellpfad == null ? null : new ComparablePath(quellpfad),
                InstallCommand = $"\"{Path.Combine(Ordner, name + ".txt")}\" {exitCode}"
            };
        }

        private static int Installiere(Run run, ExternesProdukt produkt, Assembly assembly, bool silent)
        {
            // Exceptions from the installation are rethrown on the test thread. A hang fails the
            // test after the time limit.
            return Hilfsprogramm.ImEigenenThread(() => produkt.InstalliereExternesProdukt(run, produkt.Name, assembly, silent));
        }
    }
}
