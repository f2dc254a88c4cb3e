/*
 * Subclasses Engine and fills it with fixed sample data so the setup UI can run without a real
 * bootstrapper. The constructor builds either an uninstaller or an installer setup, registers
 * German and English texts, draws coloured test icons as Base64 PNG strings and finally sets the
 * setup status. The installer branch defines five package types, one existing installation and
 * registry keys, and then turns these settings into the engine's Packages. Ending the engine exits
 * the process directly, and messages to the host are shown in a message box instead of being sent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.External;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Serialisierung;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Models.Setup.Kontakt;
using IxveNor.Setup.Ui.Controls.Helper;
using Icon = IxveNor.Setup.Share.Models.Setup.Icon;

namespace IxveNor.Setup.Ui.Models.Debugging
{
    public class DebuggingEngine : Engine
    {

        /// <summary>
        /// The istUninstaller flag picks the branch, and only the installer branch sets Packages
        /// and VorhandeneInstallationen. The display culture is fixed to de-DE whatever the system
        /// culture is. Sprachverzeichnis is a static member, so each new DebuggingEngine replaces
        /// the translation table for the whole process.
        /// </summary>
        public DebuggingEngine(Dispatcher bootstrapperDispatcher, bool istUninstaller = false)
        {
            Methoden = new SetupExternalMethods(MitSilentParamaterGestartet, true);
            CurrentDispatcher = bootstrapperDispatcher;
            AnzeigeKultur = new System.Globalization.CultureInfo("de-DE");

            if (istUninstaller) CreateUninstaller();
            else CreateInstaller();

            // Übersetzungsliste initialisieren
            UebersetzungsHelper.Sprachverzeichnis = new Dictionary<string, Dictionary<string, string>>
            {
                { "de-DE", DebuggingUebersetzungen.De },
                { "en-EN", DebuggingUebersetzungen.En }
            };

            // Icons are created in both branches, so the uninstaller also gets the social and type
            // images even though it defines no packages.
            CreateIcons();

            // Called last, once the setup data, the translation table and the icons have all been
            // assigned.
            SetzeSetupStatus();

        }

        /// <summary>
        /// The uninstall setup carries only name, version, build display, language version and
        /// registry key name, and it is wrapped in an InstallerSetup so Setupinformationen keeps
        /// one type for both branches.
        /// </summary>
        private void CreateUninstaller()
        {
            LaunchAction = LaunchAction.Uninstall;

            Setupinformationen = new InstallerSetup(new UninstallerSetup
            {
                BuildnummerAnzeige = true,
                SetupName = "IxveNor Debugging Uninstaller",
                Versionsnummer = "18.2.0 Build 98765",
                Sprachversion = ErzeugeSprachversion(),
                RegistryKeyName = "IxveNor Software GmbH"
            });


        }

        /// <summary>
        /// Both branches share this method, so the installer and the uninstaller show the same
        /// KontaktLeiste: four text lines, with a link only on the last, and two social icons, each
        /// with a normal and a hover image.
        /// </summary>
        private XmlSprachversion ErzeugeSprachversion()
        {
            // The two social icons point at files under IxveNor_SetupXML\Icons\Social. Their file
            // names are the keys that CreateIcons generates images for.
            return new XmlSprachversion("Deutschland", "D", "de-AT", "de-DE")
            {
                KontaktLeiste = new Kontakt()
                {
                    Zeilen = new List<Kontaktzeile>()
                    {
                        new Kontaktzeile("IxveNor Software GmbH"),
                        new Kontaktzeile("Beispielweg 1"),
                        new Kontaktzeile("00000 Beispielstadt"),
                        new Kontaktzeile("www.ixvenor.example", "http://www.ixvenor.example")
                    },
                    Icons = new List<KontaktIcon>
                    {
                        new KontaktIcon("http://www.facebook.com/IxveNorSoftwareGmbH",new ComparablePath(@"IxveNor_SetupXML\Icons\Social\Facebook.gif"),new ComparablePath(@"IxveNor_SetupXML\Icons\Social\FacebookHover.gif")),
                        new KontaktIcon("https://plus.google.com/+IxveNorDe",new ComparablePath(@"IxveNor_SetupXML\Icons\Social\Google.gif"),new ComparablePath(@"IxveNor_SetupXML\Icons\Social\GoogleHover.gif")), 
                    }
                }
            };
        }

        /// <summary>
        /// The names are the lookup keys for image data. The four social names match the
        /// KontaktIcon file names, and Type1, Type2, Type3 and Type5 match the packages' icon
        /// values. Type4 declares no icon, so no image is generated for it.
        /// </summary>
        private void CreateIcons()
        {
            Icons = new List<Icon>()
            {
                new Icon("Facebook.gif", TestIcon(Brushes.Red,Brushes.Wheat)),
                new Icon("FacebookHover.gif", TestIcon(Brushes.Wheat,Brushes.Red)),
                new Icon("Google.gif", TestIcon(Brushes.Blue,Brushes.Wheat)),
                new Icon("GoogleHover.gif", TestIcon(Brushes.Wheat,Brushes.Blue)),

                new Icon("Type1.gif", TestIcon(Brushes.Green,Brushes.Gray)),
                new Icon("Type2.gif", TestIcon(Brushes.Green,Brushes.Tomato)),
                new Icon("Type3.gif", TestIcon(Brushes.Green,Brushes.Black)),
                new Icon("Type5.gif", TestIcon(Brushes.Red,Brushes.DarkRed)), 
            };
        }

        /// <summary>
        /// Builds the install case in a fixed order. First the five sample packages, then their
        /// translations, the registry key name, one existing installation and registry keys for the
        /// first three packages, and last the engine's Packages built from all of these.
        /// </summary>
        private void CreateInstaller()
        {
            LaunchAction = LaunchAction.Install;


            // Relations among the samples: Type1 lists Type2 as a feature and Type2 depends on
            // Type1. Type4 depends on Type3 and is hidden from the product list, with no names,
            // descriptions or icon. Only Type3 is COM-server capable. The position strings 1 to 5
            // follow list order.
            Setupinformationen = new InstallerSetup
            {
                DbcheckerStartbar = true,
                ServerEinplatzWaehlbar = true,
                ZusatzOptionenWaehlbar = true,
                BuildnummerAnzeige = true,
                Installationsordner = new ComparablePath(@"IxveNorSQL"),
                SetupName = "IxveNor Debugging Setup",
                MindestVersionStandardXml = "232323",
                Sprachversion = ErzeugeSprachversion(),
                Versionsnummer = "17.1.20 Build 123456",
                DatenbankEinstellungen = new DatenbankEinstellungen("SQL", "Sql", "Testname", "Testpasswart"),
                Packages = new List<PackageEinstellungen>
                {
                    NeuesProdukt(
                        typ: "Type1",
                        art: "Typ",
                        preRequisits: new List<Share.Models.Packages.BenoetigteKomponente>(),
                        variablen: new List<Share.Models.Helper.XmlVariable>(),
                        setupeinstellungen: NeueSetupeinstellungen(
                            position: "1",
                            anzeigeNamen: new List<KeyValuePair>
                            {
                                new KeyValuePair("de-DE", "Typ 1 DE"),
                                new KeyValuePair("en-EN", "Typ 1 EN"),
                            },
                            beschreibungen: new List<KeyValuePair>
                            {
                                new KeyValuePair("de-DE", "Typ 1 Beschreibung"),
                                new KeyValuePair("en-EN", "Typ 1 Description"),
                            },
                            features: new List<string> {"Type2"},
                            abhaengigVonPackageTyp: null,
                            icon: "Type1.gif",
                            requires: null,
                            wirdInProduktauflistungAngezeigt: true,
                            comserverfaehig: false)),

                    NeuesProdukt(
                        typ: "Type2",
                        art: "Typ",
                        preRequisits: new List<Share.Models.Packages.BenoetigteKomponente>(),
                        variablen: new List<Share.Models.Helper.XmlVariable>(),
                        setupeinstellungen: NeueSetupeinstellungen(
                            position: "2",
                            anzeigeNamen: new List<KeyValuePair>
                            {
                                new KeyValuePair("de-DE", "Typ 2 DE"),
                                new KeyValuePair("en-EN", "Typ 2 EN"),
                            },
                            beschreibungen: new List<KeyValuePair>
                            {
                                new KeyValuePair("de-DE", "Typ 2 Beschreibung"),
                                new KeyValuePair("en-EN", "Typ 2 Description"),
                            }, 
                            abhaengigVonPackageTyp: "Type1",
                            icon: "Type2.gif",
                            requires: null,
                            wirdInProduktauflistungAngezeigt: true,
                            comserverfaehig: false)),

                    NeuesProdukt(
                        typ: "Type3",
                        art: "Typ",
                        preRequisits: new List<Share.Models.Packages.BenoetigteKomponente>(),
                        variablen: new List<Share.Models.Helper.XmlVariable>(),
                        setupeinstellungen: NeueSetupeinstellungen(
                            position: "3",
                            anzeigeNamen: new List<KeyValuePair>
                            {
                                new KeyValuePair("de-DE", "Typ 3 DE"),
                                new KeyValuePair("en-EN", "Typ 3 EN"),
                            },
                            beschreibungen: new List<KeyValuePair>
                            {
                                new KeyValuePair("de-DE", "Typ 3 Beschreibung"),
                                new KeyValuePair("en-EN", "Typ 3 Description"),
                            },
                            icon: "Type3.gif",
                            wirdInProduktauflistungAngezeigt: true,
                            comserverfaehig: true)),

                    NeuesProdukt(
                        typ: "Type4",
                        art: "Typ",
                        preRequisits: new List<Share.Models.Packages.BenoetigteKomponente>(),
                        variablen: new List<Share.Models.Helper.XmlVariable>(),
                        setupeinstellungen: NeueSetupeinstellungen(
                            position: "4",
                            anzeigeNamen: new List<KeyValuePair>(),
                            beschreibungen: new List<KeyValuePair>(),
                            abhaengigVonPackageTyp: "Type3",
                            wirdInProduktauflistungAngezeigt: false)),


                    NeuesProdukt(
                        typ: "Type5",
                        art: "Typ",
                        preRequisits: new List<Share.Models.Packages.BenoetigteKomponente>(),
                        variablen: new List<Share.Models.Helper.XmlVariable>(),
                        setupeinstellungen: NeueSetupeinstellungen(
                            position: "5",
                            anzeigeNamen: new List<KeyValuePair>
                            {
                                new KeyValuePair("de-DE", "Typ 5 DE"),
                                new KeyValuePair("en-EN", "Typ 5 EN"),
                            },
                            beschreibungen: new List<KeyValuePair>
                            {
                                new KeyValuePair("de-DE", "Typ 5 Beschreibung"),
                                new KeyValuePair("en-EN", "Typ 5 Description"),
                            },
                            icon: "Type5.gif",
                            wirdInProduktauflistungAngezeigt: true)),
                }
            };

            // Runs after the initializer so the package list already exists. The initializer does
            // not set ExternePackages or DummyPackages, so they are passed in whatever state
            // InstallerSetup gives them.
            AddTranslations(Setupinformationen.Packages, Setupinformationen.ExternePackages, Setupinformationen.DummyPackages);

            // The uninstaller sets the same registry key name inside its initializer, while here
            // it is assigned after construction.
            Setupinformationen.RegistryKeyName = "IxveNor Software GmbH";

            // One existing installation at C:\IxveNorTest, version 14.4.5. Its MSI package entries
            // cover Type1 to Type4 but not Type5, and its three product infos use the IDs ID1 to
            // ID3.
            VorhandeneInstallationen = new List<Share.Models.Packages.Instanzen.Installation>
            {
                new Share.Models.Packages.Instanzen.Installation
                {
                    // "D" matches the short code passed to XmlSprachversion in
                    // ErzeugeSprachversion.
                    Sprachversion = "D",
                    Installationsdatum = new DateTime(2014, 1, 1),
                    Installationspfad = new ComparablePath(@"C:\IxveNorTest"),
                    Instanznummer = "1",
                    Version = "14.4.5",
                    AppDataPfad = new ComparablePath(@"C:\IxveNorTest"),
                    InstallierteProdukteInfos = new List<PackageInfo>
                    {
                        new PackageInfo("ID1", "Produkt 1", "14.4.5"),
                        new PackageInfo("ID2", "Produkt 2", "17.1.19"),
                        new PackageInfo("ID3", "Produkt 3", "17.1.20.123456"),
                    },
                    InstallierteMsiPackagesInfos = new List<Share.Models.Packages.Instanzen.PackageAusRegistry>
                    {
                        new Share.Models.Packages.Instanzen.PackageAusRegistry {Typ = "Type1"},
                        new Share.Models.Packages.Instanzen.PackageAusRegistry {Typ = "Type2"},
                        new Share.Models.Packages.Instanzen.PackageAusRegistry {Typ = "Type3"},
                        new Share.Models.Packages.Instanzen.PackageAusRegistry {Typ = "Type4"}
                    }
                }
            };

            // Indexes follow the order of the package list above, so indexes 0, 1 and 2 are Type1,
            // Type2 and Type3, and they get ID1, ID2 and ID3, the IDs of the existing
            // installation's product infos. Type4 and Type5 get no registry keys. With fewer than
            // three packages, these lines would throw ArgumentOutOfRangeException.
            Setupinformationen.Packages[0].RegistryKeys = new List<RegistryValue>
            {
                new RegistryValue("Root", "ID1", "egal", "egal", "egal"),
            };

            Setupinformationen.Packages[1].RegistryKeys = new List<RegistryValue>
            {
                new RegistryValue("Root", "ID2", "egal", "egal", "egal"),
            };

            Setupinformationen.Packages[2].RegistryKeys = new List<RegistryValue>
            {
                new RegistryValue("Root", "ID3", "egal", "egal", "egal"),
            };

            // Runs last so that the settings it receives already carry their translations and
            // registry keys.
            Packages = ErzeugePackages(Setupinformationen.ExternePackages, Setupinformationen.DummyPackages, Setupinformationen.Packages);


        }

        /// <summary>
        /// Resets the working directory first, because Environment.Exit(0) ends the process at once
        /// with exit code 0 and nothing after it runs.
        /// </summary>
        public override void EndEngine()
        {
            Program.SetzeArbeitsverzeichnisZurueck();
            Environment.Exit(0);
        }

        /// <summary>
        /// Nothing is forwarded; the message name and the object's text are shown in a modal box
        /// that blocks until OK is pressed. A null objekt appears as an empty string in the
        /// concatenation.
        /// </summary>
        public override void SendMessage(string message, object objekt)
        {
            MessageBox.Show("Aufruf von: " + message + " mit objekt " + objekt, "SendMessage", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Bundles type, kind, prerequisites, variables and setup settings into one
        /// PackageEinstellungen, so the package list in CreateInstaller stays readable.
        /// </summary>
        private PackageEinstellungen NeuesProdukt(string typ, string art,List<Share.Models.Packages.BenoetigteKomponente> preRequisits,List<Share.Models.Helper.XmlVariable> variablen,PackageSetupEinstellungen setupeinstellungen)
        {
            return new PackageEinstellungen()
            {
                Typ = typ,
                Art = art,
                PreRequisits = preRequisits,
                Variablen = variablen,
                Einstellungen = setupeinstellungen
            };

        }

        /// <summary>
        /// The optional parameters default to no dependency, no features, no icon and no requires,
        /// visible in the product list, and not COM-server capable. A null list, including the two
        /// required ones, is replaced by an empty list.
        /// </summary>
        private PackageSetupEinstellungen NeueSetupeinstellungen(
            string position,
             List<KeyValuePair> anzeigeNamen,
            List<KeyValuePair> beschreibungen,
            string abhaengigVonPackageTyp = null,
            List<string> features = null,
            string icon = null,
            List<string> requires = null,
            bool wirdInProduktauflistungAngezeigt = true,
            bool comserverfaehig=false)
        {   
            // Icon is always wrapped in a new ComparablePath, even when icon is null as for Type4.
            // The setting therefore holds a ComparablePath built from null rather than a null
            // reference.
            return new PackageSetupEinstellungen()
            {
                Anzeigenamen = anzeigeNamen ?? new List<KeyValuePair>(),
                Beschreibungen = beschreibungen ?? new List<KeyValuePair>(),
                AbhaengigeInstallation = abhaengigVonPackageTyp,
                Features = features ?? new List<string>(),
                Icon = new ComparablePath(icon),
                Position = position,
                Requires = requires ?? new List<string>(),
                WirdInProduktauflistungAngezeigt = wirdInProduktauflistungAngezeigt,
                ComServerFaehig = comserverfaehig
            };
        }
        
        /// <summary>
        /// Draws a 27 by 27 test image with a brushOne band above a brusheTwo band and returns it
        /// as a Base64 PNG string. Swapping the brushes, as CreateIcons does for hover images,
        /// swaps the band colours.
        /// </summary>
        private string TestIcon(Brush brushOne, Brush brusheTwo)
        {
            Bitmap imageBase = new Bitmap(27, 27);
            Graphics imageGraph = Graphics.FromImage(imageBase);
            int s = 0;
            // The body runs once: i starts at 11, and its next value, 31, is above 27. That pass
            // fills rows 0 to 9 with brushOne and rows 11 to 20 with brusheTwo. Row 10 and rows 21
            // to 26 are not painted.
            for (int i = 11; i <= 27; i += 20)
            {
                imageGraph.FillRectangle(brushOne, new Rectangle(0, s, 27, 10));
                imageGraph.FillRectangle(brusheTwo, new Rectangle(0, i, 27, 10));

                s += 20;
            }

            // Base64 text is the form in which Icon receives its image data in this class.
            return Convert.ToBase64String(ToBitmapImage(imageBase));
        }

        /// <summary>
        /// Encodes the bitmap as PNG into an in-memory stream and copies the bytes out before the
        /// using block disposes the stream.
        /// </summary>
        private byte[] ToBitmapImage(Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                memory.Position = 0;

                return memory.ToArray();
            }
        }
    }
}
