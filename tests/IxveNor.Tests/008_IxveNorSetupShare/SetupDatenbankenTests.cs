/*
 * Tests the setup's file databases from build to installation, each in its own temp folder from
 * SetupUmgebung, reached through Pfad and the Methoden facade. The setup information database is
 * written from a builder setup and read back from a read-only stream. Installation records are
 * saved, updated, read and removed through a second facade from NeueMethoden over the same local
 * data. Builder payload and package databases are unpacked, their files installed over an existing
 * file and the backup restored, and icon and installation-history image databases are built and
 * read back. Datei writes the source files and AusDatei opens the finished databases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Enum.Archive;
using IxveNor.Setup.Share.Interfaces.Builder;
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Models.Setup.Kontakt;
using Xunit;
using static IxveNor.Setup.Share.Models.Packages.Dateisammlung;

namespace IxveNor.Tests.SetupShare
{
    public class SetupDatenbankenTests : SetupUmgebung
    {
        /// <summary>
        /// German language version with an empty contact bar; the icon test adds a contact icon to
        /// KontaktLeiste.Icons, and xUnit creates a new instance per test, so that change does not
        /// reach the other tests.
        /// </summary>
        private readonly XmlSprachversion sprache = new XmlSprachversion("Deutsch", "DE") { KontaktLeiste = new Kontakt() };

        /// <summary>
        /// Writes a source file under the test folder's "quelle" subfolder and returns its path; it
        /// serves as builder input, payload and icon source.
        /// </summary>
        private ComparablePath Datei(string name, string inhalt)
        {
            var pfad = Pfad("quelle", name);
            // File.WriteAllText does not create missing folders, so the subfolder is made first.
            Directory.CreateDirectory(pfad.GetDirectoryName().NormalizedPath);
            File.WriteAllText(pfad.NormalizedPath, inhalt);
            return pfad;
        }

        /// <summary>
        /// Opens the file with File.OpenRead and hands the read-only stream to the reader, then
        /// disposes it so the database file is released before the test folder is deleted.
        /// </summary>
        private static T AusDatei<T>(ComparablePath pfad, Func<Stream, T> lesen)
        {
            using (var stream = File.OpenRead(pfad.NormalizedPath))
            {
                return lesen(stream);
            }
        }

        [Fact]
        public void SetupinformationenWerdenAusSchreibgeschuetztemStreamGelesen()
        {
            // The database is written into the build folder, which is created first.
            Directory.CreateDirectory(Pfad("build").NormalizedPath);
            var datenbank = new SetupInformationDatabase(Pfad("build"));
            var setup = new BuilderSetup { SetupName = "Beispiel", Versionsnummer = "5.1.2", Sprachversion = sprache };
            // Exactly one package, so the read-back list can be checked with Assert.Single.
            setup.Packages.Add(new PackageEinstellungen { Typ = "Hauptprogramm", ArchivInfo = new ArchiveInfo("Hauptprogramm"), Einstellungen = new PackageSetupEinstellungen() });
            datenbank.CreateSetupInformationDatabase(setup);

            // The reader gets only a read-only stream, as the engine would, not the path the
            // database was written to.
            var gelesen = AusDatei(datenbank.Pfad, Methoden.FileDatabase.GetSetupinformationen);

            // The stream yields an InstallerSetup, and name, language short code and the single
            // package type are expected to come through.
            var installer = Assert.IsType<InstallerSetup>(gelesen);
            Assert.Equal("Beispiel", installer.SetupName);
            Assert.Equal("DE", installer.Sprachversion.Kuerzel);
            Assert.Equal("Hauptprogramm", Assert.Single(installer.Packages).Typ);
        }

        [Fact]
        public void InstallationWirdGespeichertAktualisiertGeladenUndEntfernt()
        {
            var einstellungen = new PackageEinstellungen { Typ = "Hauptprogramm", VersionString = "5.1.2", ArchivInfo = new ArchiveInfo("Hauptprogramm") };
            var informationen = new Installationsinformationen
            {
                Instanznummer = "31", Version = "18.2.0", Installationspfad = Pfad("programm"),
                PackageInformationen = new List<PackageInfo> { new PackageInfo("Hauptprogramm", "Hauptprogramm", "5.1.2") { Installiert = true } }
            };
            // Starts empty because the base class points local application data at a fresh folder
            // of this test.
            var datenbank = Methoden.FileDatabase;
            Assert.False(datenbank.InstallationenVorhanden());

            // Saves one icon, one package with version 5.1.2 and its settings; the same settings
            // object also serves as package configuration.
            datenbank.SaveInstallationsinformationen(informationen, new List<Icon> { new Icon("logo.png", "AQID") },
                new List<Package> { new Package(einstellungen, false, new Version(5, 1, 2)) }, new List<PackageEinstellungen> { einstellungen }, Methoden.Logging);
            // Flipping Installiert to false before the update is what makes the loaded package
            // status Deinstalliert further down.
            informationen.PackageInformationen[0].Installiert = false;
            // The update passes an empty icon list, yet the saved icon is still read back, so an
            // update with no icons leaves the stored icons in place.
            datenbank.UpdateInstallationsinformationen(informationen, new List<Icon>(), Methoden.Logging);

            // A second instance, as the uninstaller creates it, reads the same database.
            var uninstaller = NeueMethoden().FileDatabase;
            Assert.True(uninstaller.InstallationenVorhanden());
            // Records, packages and settings are looked up by the instance number "31"; icons are
            // loaded without one.
            Assert.Equal("18.2.0", uninstaller.LoadSetupinformationen("31", Methoden.Logging).Version);
            Assert.Equal(AktuellerStatus.Deinstalliert, Assert.Single(uninstaller.LoadSetupinformationenPackages("31", Methoden.Logging)).AktuellerStatus);
            Assert.Equal("Hauptprogramm", Assert.Single(uninstaller.LoadSetupinformationenPackageEinstellungen("31", Methoden.Logging)).Typ);
            Assert.Equal("AQID", Assert.Single(uninstaller.LoadSetupinformationenIcons(Methoden.Logging)).Base64String);

            // Removing through the second facade is seen by the first one: no record, no packages
            // and no installation remain.
            uninstaller.RemoveInstallationsinformationen("31", Methoden.Logging);
            Assert.Null(datenbank.LoadSetupinformationen("31", Methoden.Logging));
            Assert.Empty(datenbank.LoadSetupinformationenPackages("31", Methoden.Logging));
            Assert.False(datenbank.InstallationenVorhanden());
        }

        [Fact]
        public void InstallationOhneGespeichertePackagesWirdAktualisiert()
        {
            var informationen = new Installationsinformationen
            {
                Instanznummer = "32", Version = "18.2.0", Installationspfad = Pfad("programm"),
                PackageInformationen = new List<PackageInfo> { new PackageInfo("Hauptprogramm", "Hauptprogramm", "5.1.2") }
            };

            // Updating with no earlier save still stores the record, so the version can be read
            // back.
            Methoden.FileDatabase.UpdateInstallationsinformationen(informationen, new List<Icon>(), Methoden.Logging);

            Assert.Equal("18.2.0", Methoden.FileDatabase.LoadSetupinformationen("32", Methoden.Logging).Version);
            // PackageInformationen alone creates no package entries; only the save call writes
            // packages.
            Assert.Empty(Methoden.FileDatabase.LoadSetupinformationenPackages("32", Methoden.Logging));
        }

        /// <summary>
        /// Builder side with CompressionMethod.Copy, then what engine and UI do with the result:
        /// payload and package database out of their streams, the files into the installation.
        /// </summary>
        [Fact]
        public void PayloadUndPackageDatenbankEntpackenUndDateienMitSicherungInstallieren()
        {
            var bau = Pfad("build");
            Directory.CreateDirectory(bau.NormalizedPath);
            // The cast types the null argument so the constructor taking IBuilderExternalMethods
            // is chosen; tempFile.temp in the build folder is the temp file.
            var compression = new Compression((IBuilderExternalMethods)null, bau, bau.Combine("tempFile.temp"), CompressionLevel.Normal, CompressionMethod.Copy, null);
            // The builder writes payloads to Payloads.db and its own data to Builder.db;
            // CompressFileStats is set before any file is added.
            var builder = new BuilderFileDatabase(new BuilderProtokoll(), Methoden.FileSystem, compression, new LiteDatabaseModel(), bau.Combine("Payloads.db"), bau.Combine("Builder.db"))
            {
                CompressFileStats = new CompressFileStats()
            };
            var packageDatenbank = bau.Combine("Hauptprogramm.db");
            // Makes Hauptprogramm.db the target of the following AddFilesToProductTable call.
            builder.SetSetupFileDatabase(packageDatenbank);
            var archiv = new ArchiveInfo("Hauptprogramm");
            // One read-only source file with the $installationpath$ placeholder as target; the
            // call records it in archiv.Dateien, which the install step below uses.
            builder.AddFilesToProductTable(archiv, new List<Datei>
            {
                new Datei { QuellPfad = Datei("Programm.exe.config", "neu"), XmlZielPfad = new ComparablePath("$installationpath$"), Schreibschutz = true }
            }, new Dictionary<string, List<ProductFile>>());
            // Finishes the package database so it can be read back as a stream.
            builder.CompressFile(packageDatenbank);
            Assert.True(builder.AddPayloadToDatabase(new FilePayload("Lizenz.rtf"), Datei("Lizenz.rtf", "Lizenztext")));

            var temp = Methoden.FileSystem.TempPath();
            // Unpacks the licence payload into the temp folder; the error callback throws, so any
            // reported error fails the test instead of going unnoticed.
            var lizenz = AusDatei(bau.Combine("Payloads.db"), s => Methoden.FileDatabase.ExtractPayload(s, new ComparablePath("Lizenz.rtf"), temp.Combine("Lizenz.rtf"), Methoden, x => x, (log, u, r) => throw new InvalidOperationException(r.ToString())));
            Assert.Equal("Lizenztext", File.ReadAllText(lizenz.NormalizedPath));
            // Unpacks the package database for package type Hauptprogramm into the same temp
            // folder that ExtractFiles then reads from.
            Assert.True(AusDatei(packageDatenbank, s => Methoden.FileDatabase.ExtractPackageDatabase(s, new ExtractPackageDatabase { PackageTyp = "Hauptprogramm", TempPfad = temp }, Methoden.Logging)));

            var programm = Pfad("programm");
            Directory.CreateDirectory(programm.NormalizedPath);
            var ziel = programm.Combine("Programm.exe.config");
            // An existing file with "alt" gives the installation something to overwrite and back
            // up.
            File.WriteAllText(ziel.NormalizedPath, "alt");
            var datei = new EntpackeDateiModel { DateiInformation = Assert.Single(archiv.Dateien), Zielpfad = programm, ZielDateiname = new ComparablePath("Programm.exe.config"), PackageId = "Hauptprogramm" };
            // The identifier "fehlt" is not in the package database, so this entry must fail
            // without stopping the other file.
            var fehlt = new EntpackeDateiModel { DateiInformation = new ProductFile { FileIdentifier = "fehlt" }, Zielpfad = programm, ZielDateiname = new ComparablePath("Fehlt.dll"), PackageId = "Hauptprogramm" };
            var gemeldet = new List<EntpackeDateiModel>();
            var angelegt = new List<ComparablePath>();
            var abbrueche = 0;

            // Each handled file goes to gemeldet, each created path to angelegt, and each abort
            // call raises abbrueche.
            Methoden.ExtractFiles(new[] { datei, fehlt }, programm, false, false, () => false, gemeldet.Add, p => true, (id, p) => angelegt.Add(p), () => abbrueche++);

            Assert.Equal("neu", File.ReadAllText(ziel.NormalizedPath));
            Assert.True(new FileInfo(ziel.NormalizedPath).IsReadOnly);
            // Only the existing file is recorded, and both files are reported in the order given.
            Assert.Equal(new[] { ziel }, angelegt);
            Assert.Equal(new[] { datei, fehlt }, gemeldet);
            Assert.Null(datei.Error);
            Assert.NotNull(fehlt.Error);
            // The one missing file leads to exactly one abort call.
            Assert.Equal(1, abbrueche);
            Assert.True(Methoden.FileDatabase.DeletePackageDatabase(new ExtractPackageDatabase { TempPfad = temp }, Methoden.Logging));

            // Overwriting the existing file left exactly one backup of type File, holding the old
            // content.
            var sicherung = Assert.Single(Methoden.FileDatabase.GetBackUps(SetupFileDatabase.BackupFileType.File));
            Methoden.FileDatabase.ExtractBackup(sicherung, Methoden.Logging.Log);
            Assert.Equal("alt", File.ReadAllText(ziel.NormalizedPath));

            // With the fourth argument true and the first callback returning true, the restored
            // file is not overwritten and keeps "alt".
            Methoden.ExtractFiles(new[] { datei }, programm, false, true, () => true, gemeldet.Add, p => true, (id, p) => angelegt.Add(p), () => abbrueche++);
            Assert.Equal("alt", File.ReadAllText(ziel.NormalizedPath));
        }

        [Fact]
        public void IconsUndInstallationsverlaufsbilderWerdenGelesen()
        {
            var bau = Pfad("build");
            Directory.CreateDirectory(bau.NormalizedPath);
            // One contact icon with a normal and a hover image; together with the logo that makes
            // three icon files.
            sprache.KontaktLeiste.Icons.Add(new KontaktIcon("https://www.example.com/", Datei("mail.png", "a"), Datei("mail_hover.png", "b")));
            var icons = new IconFileDatabase(Methoden.FileSystem, bau, sprache, s => { });
            icons.CreateIconFileDatabase(sprache, new List<ComparablePath> { Datei("logo.png", "c") });

            // Reads back through a second IconFileDatabase built only with a log callback.
            var gelesen = AusDatei(icons.Pfad, new IconFileDatabase(s => { }).GetAllIcons);
            // Each name is paired with its Base64 content and the list is sorted, so the stored
            // order does not matter.
            Assert.Equal(new[] { "logo.png:Yw==", "mail.png:YQ==", "mail_hover.png:Yg==" }, gelesen.Select(x => x.Name + ":" + x.Base64String).OrderBy(x => x));

            // Image folder below language short code and culture; Verlauf.xml lists two images,
            // and the second file is never written.
            var verlauf = Pfad("Installationsverlauf_Bilder", "DE", "de-DE");
            Directory.CreateDirectory(verlauf.NormalizedPath);
            File.WriteAllText(verlauf.Combine("Verlauf.xml").NormalizedPath, "<Installationsverlauf><Bild Pfad=\"schritt1.png\"><Link Url=\"https://www.example.com/\" /></Bild><Bild Pfad=\"fehlt.png\" /></Installationsverlauf>");
            File.WriteAllText(verlauf.Combine("schritt1.png").NormalizedPath, "d");
            // setup_bilderpath points the builder at the image root; it is process-wide, so the
            // finally block resets it.
            Environment.SetEnvironmentVariable("setup_bilderpath", Pfad("Installationsverlauf_Bilder").NormalizedPath);
            try
            {
                var bilder = new InstallationImagesFileDatabase(Methoden.FileSystem, bau, sprache, s => { });
                bilder.CreateInstallationImageFileDatabase(sprache);
                var verlaufsbilder = AusDatei(bilder.Pfad, new InstallationImagesFileDatabase(s => { }).GetAllImages);
                // The image without a file is not in the result, so only one entry remains under
                // "de-DE".
                var bild = Assert.Single(verlaufsbilder["de-DE"]);
                Assert.Equal(("ZA==", "https://www.example.com/"), (bild.Base64String, bild.Link));
            }
            finally
            {
                Environment.SetEnvironmentVariable("setup_bilderpath", null);
            }
        }

        /// <summary>
        /// Adds the builder-only properties of IBuilderSetup to InstallerSetup, so a setup can be
        /// handed to CreateSetupInformationDatabase.
        /// </summary>
        private class BuilderSetup : InstallerSetup, IBuilderSetup
        {
            public string VariantenName { get; set; }
            public bool ServerInstallation { get; set; }
            public List<Payload> Payloads { get; set; }
        }

        /// <summary>
        /// Logging sink for the builder that keeps nothing; the warning and error getters return a
        /// new empty list on every call.
        /// </summary>
        private class BuilderProtokoll : IBuilderLogging
        {
            public ComparablePath LogFile => null;
            public void LogError(string logMessage) { }
            public void Konsole(string nachricht, bool alsUeberschrift = true, bool istFehler = false, bool istWarnung = false) { }
            public void Log(string nachricht, LogLevel level, bool isError = false) { }
            public void LogInFile(ComparablePath fileName, string nachricht, LogLevel logLevel) { }
            public void AddWarning(string warning) { }
            public List<string> GetWarnings() => new List<string>();
            public void AddError(string error) { }
            public List<string> GetErrors() => new List<string>();
        }
    }
}
