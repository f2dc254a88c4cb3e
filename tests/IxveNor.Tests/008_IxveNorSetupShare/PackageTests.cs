/*
 * Checks the Package model. A package is built from PackageEinstellungen and turned back into
 * settings, and it is stored in an in-memory LiteDB with the BSON mapper, which keeps the variable
 * subclass. Installationsinformationen stores installed files relative to the install or app-data
 * folder and resolves them against new folders. Einstellungen() builds a fresh, fully filled
 * settings object on each call, so no test sees another test's changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Serializing;
using LiteDB;
using Xunit;

namespace IxveNor.Tests.SetupShare
{
    public class PackageTests
    {
        private static PackageEinstellungen Einstellungen() => new PackageEinstellungen
        {
            Typ = "Hauptprogramm",
            Art = "Programm",
            VersionString = "5.1.2",
            InterneVersionString = "5.1.2.7",
            Variablen = new List<XmlVariable>
            {
                new XmlVariable("Pfad", "$installationpath$"),
                new HasDotNetMinVersionVariable { Name = "DotNet", Runtime = "Microsoft.NETCore.App", Version = new Version(8, 0) }
            },
            Typwechsel = new List<Typwechsel> { new Typwechsel { Von = "Alt", Auf = "Hauptprogramm" } },
            ArchivInfo = new ArchiveInfo("Hauptprogramm"),
            Einstellungen = new PackageSetupEinstellungen
            {
                Position = "3",
                WirdInProduktauflistungAngezeigt = true,
                AbhaengigeInstallation = "Basis",
                Icon = new ComparablePath("/tmp/icon.png")
            }
        };

        [Fact]
        public void PackageAusEinstellungenUndZurueck()
        {
            var einstellungen = Einstellungen();
            var package = new Package(einstellungen, true, new Version(1, 0));

            Assert.Equal("Hauptprogramm", package.Id);
            Assert.Equal(PaketTyp.Zip, package.Type);
            // The Position text "3" comes back as the number 3, and InterneVersionString is parsed
            // into a four-part Version.
            Assert.Equal(3, package.Position);
            Assert.True(package.IstFeature && package.IstWaehlbaresProdukt && package.HatArchiv);
            Assert.Equal(new Version(5, 1, 2, 7), package.InterneVersion);
            // AbhaengigeInstallation "Basis" does not fill Requires.
            Assert.Empty(package.Requires);

            var zurueck = new PackageEinstellungen(package);
            Assert.Equal("Hauptprogramm", zurueck.Typ);
            Assert.Equal("5.1.2", zurueck.VersionString);
            Assert.Equal("5.1.2.7", zurueck.InterneVersionString);
            Assert.Equal("3", zurueck.Einstellungen.Position);
            Assert.Equal("Basis", zurueck.Einstellungen.AbhaengigeInstallation);
            Assert.True(zurueck.Einstellungen.WirdInProduktauflistungAngezeigt);
            // The variable list is handed over by reference, not copied.
            Assert.Same(einstellungen.Variablen, zurueck.Variablen);

            // Without a version of its own the package takes the one it is given.
            Assert.Equal(new Version(4, 2), new Package(new PackageEinstellungen { Typ = "Leer" }, false, new Version(4, 2)).Version);
        }

        [Fact]
        public void PackageWirdInLiteDbMitVariablenUnterklasseGespeichert()
        {
            // Registers the mappings before the collection is used, so that Version,
            // ComparablePath and the variable subclass are stored.
            Bson.RegisterBsonMapper();
            var package = new Package(Einstellungen(), false, null) { AktuellerStatus = AktuellerStatus.Installiert };
            package.Requires.Add(new Package { Id = "Basis" });

            using (var db = new LiteDatabase(new MemoryStream()))
            {
                var collection = db.GetCollection<Package>();
                collection.Insert(package);
                // The package Id, taken from Typ, serves as the document key.
                var gelesen = collection.FindById("Hauptprogramm");

                Assert.Equal(AktuellerStatus.Installiert, gelesen.AktuellerStatus);
                Assert.Equal(new Version(5, 1, 2, 0), gelesen.Version);
                Assert.Equal("/tmp/icon.png", gelesen.SetupIcon.NormalizedPath);
                Assert.Equal(new Version(8, 0, 0, 0), Assert.IsType<HasDotNetMinVersionVariable>(gelesen.Variablen[1]).Version);
                // Requires is not stored, so the copy that is read back has it empty even though
                // one entry was added before Insert.
                Assert.Empty(gelesen.Requires);
            }
        }

        [Fact]
        public void InstallationsinformationenSpeichernDateienRelativ()
        {
            var optionen = new Installationsoptionen
            {
                Installationspfad = new ComparablePath("/opt/ixv"),
                AppDataPfad = new ComparablePath("/var/ixv"),
                Installationsinstanznummer = "1"
            };
            // Keyed by package id; one file lies under the install path and one under the app-data
            // path.
            var dateien = new ConcurrentDictionary<string, ConcurrentBag<ComparablePath>>();
            dateien["Hauptprogramm"] = new ConcurrentBag<ComparablePath> { new ComparablePath("/opt/ixv/bin/a.dll"), new ComparablePath("/var/ixv/conf/b.ini") };
            var package = new Package(Einstellungen(), false, null);

            // The last argument decides which package ids count as installed.
            var info = new Installationsinformationen(optionen, new Version(5, 1), new Version(1, 0), "DE", "1.0", dateien,
                new Dictionary<string, List<RegistryValue>>(), new List<Package> { package }, id => id == "Hauptprogramm");

            Assert.Equal("1", info.Instanznummer);
            var packageInfo = Assert.Single(info.PackageInformationen);
            Assert.True(packageInfo.Installiert);
            Assert.Equal("5.1.2", packageInfo.Version);
            // Each file is kept relative to the root it lies under, and the root itself is not
            // part of InternPath.
            Assert.Equal(new[] { "bin/a.dll", "conf/b.ini" }, packageInfo.InstallierteDateien.Select(x => x.InternPath).OrderBy(x => x));

            // Moving the install root rebases files from the install folder to /srv/neu, while
            // app-data files keep their folder.
            packageInfo.SetInstallationspfade(new ComparablePath("/srv/neu"), optionen.AppDataPfad);
            Assert.Contains(new ComparablePath("/srv/neu/bin/a.dll"), packageInfo.ErstellteDateien);
            Assert.Contains(new ComparablePath("/var/ixv/conf/b.ini"), packageInfo.ErstellteDateien);
        }
    }
}
