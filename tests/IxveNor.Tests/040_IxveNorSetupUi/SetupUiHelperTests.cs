/*
 * Tests UI-side helpers against the test folder and the registry. The tests cover reading the
 * install path from split start arguments, writing and removing the installation setup file,
 * reading installed instances from the registry, and how the engine sets package status for
 * existing or standalone installations. Registry entries go under a subkey with a random name,
 * which Dispose deletes before the base class restores the environment and removes the folder.
 * Engine objects are built with only the properties each test reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Helper.InnoSetupFinder;
using IxveNor.Setup.Ui.InstallationSetup;
using IxveNor.Setup.Ui.Models;
using IxveNor.Tests.SetupShare;
using Microsoft.Win32;
using Xunit;

namespace IxveNor.Tests.SetupUi
{
    public class SetupUiHelperTests : SetupUmgebung
    {
        /// <summary>
        /// The random key name keeps separate test runs from seeing each other's instances.
        /// </summary>
        private readonly string registryKeyName = "IxveNorTest" + Guid.NewGuid().ToString("N");

        public override void Dispose()
        {
            // The false argument means no exception is thrown when a test wrote no key.
            Registry.LocalMachine.DeleteSubKeyTree(RegistryHelper.Software + registryKeyName, false);
            base.Dispose();
        }

        /// <summary>
        /// The path may span several arguments, as a path with spaces split by a shell would: they
        /// are joined with single spaces up to the next argument starting with /. The option name
        /// ignores case, surrounding quotes are dropped, and without the option the path is empty.
        /// </summary>
        [Theory]
        [InlineData(new[] { "/Silent", "/InstallPath=/opt/Das", "ist", "ein Pfad", "/NoBackup", "danach" }, "/opt/Das ist ein Pfad")]
        [InlineData(new[] { "/installpath=\"/opt/Mit\"", "/Silent" }, "/opt/Mit")]
        [InlineData(new[] { "/Silent" }, "")]
        public void InstallationspfadAusGeteiltenStartparametern(string[] args, string erwartet)
        {
            Assert.Equal(erwartet, StartparameterHelper.HoleInstallPath(args).NormalizedPath);
        }

        [Fact]
        public void InstallationSetupDateiSchreibenUndEntfernen()
        {
            // GetInstallationSetupFile gives the file's location inside the installation folder;
            // it does not create the file.
            var installation = Directory.CreateDirectory(Pfad("programm").NormalizedPath);
            var writer = new InstallationSetupWriter(Methoden.FileSystem, Methoden.Logging);
            var datei = writer.GetInstallationSetupFile(installation).FullName;

            // When the data folder equals the installation folder, differing only by a trailing
            // slash, just the lower-cased country is written: D becomes de.
            writer.WriteFile(installation, new DirectoryInfo(installation.FullName + "/"), "D");
            Assert.Equal("{\"SetupLand\":\"de\"}", File.ReadAllText(datei));

            var daten = new DirectoryInfo(Pfad("daten").NormalizedPath);
            // A separate data folder is added as InstallationDataDirectory, escaped the way
            // JsonConvert.ToString escapes it.
            writer.WriteFile(installation, daten, "CH");
            Assert.Equal("{\"SetupLand\":\"ch\",\"InstallationDataDirectory\":" + Newtonsoft.Json.JsonConvert.ToString(daten.FullName) + "}", File.ReadAllText(datei));

            writer.RemoveFile(installation);
            Assert.False(File.Exists(datei));
            // A second removal, with the file already gone, must not throw.
            writer.RemoveFile(installation);
        }

        /// <summary>
        /// Writes an instance under a subkey named by its number, with its number, path and
        /// language version, plus a Hauptprogramm subkey holding version 5.1.2.
        /// </summary>
        private void SchreibeInstanz(string instanznummer, ComparablePath installationspfad, string sprachversion)
        {
            var key = Methoden.Registry.OpenKey(RegistryHive.LocalMachine, RegistryHelper.Software + registryKeyName + @"\" + instanznummer, true, true);
            key.Write(SetupRegistryWert.Instanznummer, instanznummer);
            key.Write(SetupRegistryWert.Installationspfad, installationspfad.NormalizedPath);
            key.Write(SetupRegistryWert.Sprachversion, sprachversion);
            key.OpenSubKey("Hauptprogramm", true, true).Write(SetupRegistryWert.Version, "5.1.2");
        }

        [Fact]
        public void VorhandeneInstallationenAusDerRegistry()
        {
            // Only 31 and 33 get folders; 32 points at a folder that is never created.
            Directory.CreateDirectory(Pfad("inst31").NormalizedPath);
            Directory.CreateDirectory(Pfad("inst33").NormalizedPath);
            SchreibeInstanz("31", Pfad("inst31"), "D");
            SchreibeInstanz("32", Pfad("geloescht"), "D");
            SchreibeInstanz("33", Pfad("inst33"), "CH");
            var engine = new Engine { Methoden = Methoden, Setupinformationen = new InstallerSetup { Packages = new List<PackageEinstellungen>() } };

            // The instances are read from the test's key instead of the default one.
            var instanzen = RegistryHelper.HoleInstallierteInstanzen(engine, Methoden, registryKey: registryKeyName);

            // The instance whose folder is gone is dropped and its key deleted.
            Assert.Equal(new[] { "31", "33" }, instanzen.Select(x => x.Instanznummer).OrderBy(x => x));
            // OpenKey returns null for the deleted key.
            Assert.Null(Methoden.Registry.OpenKey(RegistryHive.LocalMachine, RegistryHelper.Software + registryKeyName + @"\32"));
            // The Hauptprogramm subkey becomes the single installed product info, with its
            // version.
            Assert.Equal("5.1.2", instanzen[0].InstallierteProdukteInfos.Single().Version);
            // The free number is the lowest unused one from 31 upward: with 31 and 33 taken it is
            // 32, and an empty list gives 31.
            Assert.Equal(32, instanzen.FreieInstanznummer());
            Assert.Equal(31, new List<Installation>().FreieInstanznummer());

            var deutschland = new XmlSprachversion("Deutschland", "D", "CH");
            var schweiz = instanzen.Single(x => x.Instanznummer == "33");
            // With a supported version set and a language version convertible into CH, installing
            // over the CH instance counts as a suite change. Clearing UmwandelbarIn forbids it for
            // Install, but Uninstall still allows it.
            schweiz.UnterstuetzteElsterVersion = new Version(1, 0, 0, 0);
            Assert.True(schweiz.IstSuiteWechselMoeglich(deutschland, LaunchAction.Install));
            deutschland.UmwandelbarIn = null;
            Assert.False(schweiz.IstSuiteWechselMoeglich(deutschland, LaunchAction.Install));
            Assert.True(schweiz.IstSuiteWechselMoeglich(deutschland, LaunchAction.Uninstall));
        }

        [Fact]
        public void InstallationsinformationenDesBeispielsWerdenNachEinemUpdateMitIhremPackageGelesen()
        {
            InstallerSetup setup;
            // Loads the sample setup database embedded in the engine assembly.
            using (var datenbank = typeof(IxveNor.Setup.Engine.Run).Assembly.GetManifestResourceStream("IxveNor.Setup.Engine.SetupInformationen.db"))
            {
                setup = (InstallerSetup)Methoden.FileDatabase.GetSetupinformationen(datenbank);
            }
            var ziel = Pfad("programm");
            var engine = new Engine { Methoden = Methoden, Setupinformationen = setup, Icons = new List<Icon>(), Installationsoptionen = new Installationsoptionen { Installationspfad = ziel, Installationsinstanznummer = "31" } };
            // Packages are built from the setup's external, dummy and regular package lists.
            engine.Packages = engine.ErzeugePackages(setup.ExternePackages, setup.DummyPackages, setup.Packages);
            // The second run is an update: it takes the setup's values into the existing file.
            engine.ErstelleInstallationsinformationen(engine.Packages, ziel, id => true);
            engine.ErstelleInstallationsinformationen(engine.Packages, ziel, id => true);

            // The key holds only the path; the installed package Programm and the supported
            // version are read back from what the engine wrote into that folder.
            var key = Methoden.Registry.OpenKey(RegistryHive.LocalMachine, RegistryHelper.Software + registryKeyName + @"\31", true, true);
            key.Write(SetupRegistryWert.Installationspfad, ziel.NormalizedPath);
            var installation = new Installation(key, PaketTyp.Zip, Methoden);

            Assert.Equal("Programm", Assert.Single(installation.InstalliertePackagesInfos).Id);
            // The supported version is the setup's string parsed as a Version.
            Assert.Equal(new Version(setup.UnterstuetzteElsterVersion), installation.UnterstuetzteElsterVersion);
        }

        [Fact]
        public void EigenstaendigesProduktMitUnaufgeloesterVersionsvariableGiltAlsNichtInstalliert()
        {
            // The version variable points at a value that is not there, so its placeholder stays.
            var package = new Package
            {
                Id = "Mobil",
                Type = PaketTyp.Zip,
                EigeneProduktInstanz = new EigeneProduktInstanz("Mobil", null, "true", "$Version$"),
                Variablen = new List<XmlVariable> { new XmlVariable("Version", "$FehlenderWert$") }
            };
            // No installation is involved, so only the package's own variables decide its status.
            var engine = new Engine { Methoden = Methoden, Setupinformationen = new InstallerSetup() };

            // Because $Version$ resolves to a value that still holds a placeholder, no installed
            // version is taken: the package is not installed, gets no operation and keeps
            // InstallierteVersion null.
            engine.ErmittleStatusVonEigenstaendigenInstallationen(new List<Package> { package });

            Assert.Equal(AktuellerStatus.NichtInstalliert, package.AktuellerStatus);
            Assert.Equal(GeplanteOperation.Nichts, package.Operation);
            Assert.Null(package.InstallierteVersion);
        }

        [Fact]
        public void EigenstaendigesZipPackageWirdNachDerInternenVersionAktualisiert()
        {
            // Version 5.1 equals the installed one, but the internal version 5.1.3 is above the
            // installed 5.1.2, so the difference lies only in the internal version.
            var package = new Package { Id = "Programm", Type = PaketTyp.Zip, Version = new Version(5, 1), InterneVersion = new Version(5, 1, 3) };
            var engine = new Engine
            {
                Methoden = Methoden,
                Setupinformationen = new InstallerSetup { Versionsnummer = "5.1", KompatibleSetupVersion = "5.0", Sprachversion = new XmlSprachversion("Deutschland", "D", "CH") },
                Packages = new List<Package> { package }
            };
            // The installed suite version 5.0 equals the setup's KompatibleSetupVersion.
            var installation = new Installation { Version = "5.0" };
            installation.InstallierteProdukteInfos.Add(new PackageInfo("Programm", "Programm", "5.1", "5.1.2"));

            engine.SetzeAktuelleStatus(installation);

            // The higher internal version alone makes the operation an update and plans an
            // installation.
            Assert.Equal(GeplanteOperation.Update, package.Operation);
            Assert.Equal(GeplanterStatus.Installieren, package.GeplanterStatus);
        }

        [Fact]
        public void MobilPackageUebernimmtNichtDieProdukteEinerAltenSuite()
        {
            // An empty ZuweisungAlteProduktSetups means no old product setup is assigned to this
            // package.
            var mobil = new Package { Id = "Mobil", Art = "Mobil", Version = new Version(3, 0), ZuweisungAlteProduktSetups = new List<string>() };
            var engine = new Engine
            {
                Methoden = Methoden,
                Setupinformationen = new InstallerSetup { Versionsnummer = "5.1", Sprachversion = new XmlSprachversion("Deutschland", "D", "CH") },
                Packages = new List<Package> { mobil }
            };
            // An old suite whose only product has a name different from the package.
            var installation = new Installation { Version = "5.0", IstSuiteZuEinerAltenInstallation = true };
            installation.InstallierteProdukteInfos.Add(new PackageInfo("IxveNor Finanz", "IxveNor Finanz", "5.0"));

            engine.SetzeAktuelleStatus(installation);

            // The package does not take over the old product, so it stays not installed and has no
            // version.
            Assert.Equal(AktuellerStatus.NichtInstalliert, mobil.AktuellerStatus);
            Assert.Null(mobil.InstallierteVersion);
        }

        /// <summary>
        /// Standard.xml lies in Daten\Update beside the exe; the version attribute is read with the
        /// comma as a thousands separator, so 1,200 gives 1200, and a missing attribute or missing
        /// file gives -1.
        /// </summary>
        [Theory]
        [InlineData("<Standard version=\"1,200\" />", 1200)]
        [InlineData("<Standard />", -1)]
        [InlineData(null, -1)]
        public void StandardXmlVersionNebenDemProgramm(string inhalt, int erwartet)
        {
            // The exe is never created; only the folder its path points into is used.
            var exe = Pfad("programm", "wawi.exe");
            var update = Directory.CreateDirectory(Path.Combine(Ordner, "programm", "Daten", "Update"));
            if (inhalt != null)
            {
                File.WriteAllText(Path.Combine(update.FullName, "Standard.xml"), inhalt);
            }

            Assert.Equal(erwartet, StandardXmlHelper.HoleVersion(Methoden, exe));
        }
    }
}
