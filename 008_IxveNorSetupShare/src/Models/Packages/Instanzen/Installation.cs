using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Packages.Instanzen
{
    /// <summary>
    /// Model of one saved installation, filled from registry values, from the archived info file in
    /// the install folder, or from a single standalone product.
    /// </summary>
    public class Installation : InstallationBasis
    {
        #region Constructors

        /// <summary>
        /// Defaults keep a fresh instance usable before any source is read: lists are empty rather
        /// than null, and versions parse as zero.
        /// </summary>
        public Installation()
        {
            InstallierteProdukteInfos = new List<PackageInfo>();
            InstallierteMsiPackagesInfos = new List<PackageAusRegistry>();
            InterneVersion = "0.0.0";
            UnterstuetzteElsterVersion = new Version("0.0.0.0");
            Sprachversion = "D";
            ZugewieseneEigenstaendigeProdukte = new List<EinmaligeInstallation>();
        }

        /// <summary>
        /// Konstruktur zum Auslesen der Daten aus einem Registrykey
        /// </summary>
        /// <param name="key">
        /// Registrykey aus dem die Daten der Installation entnommen werden.
        /// </param>
        /// <param name="typ">
        /// Gibt an ob der Registrykey für ein Archivpaket ist.
        /// </param>
        public Installation(IRegistry key, PaketTyp typ, ISetupExternalMethods methoden) : this()
        {
            // Any failure while reading is logged and swallowed, so the caller always gets an
            // object, possibly only partly filled.
            try
            {
                // wenn es sich um ein msi handelt kommen die Daten direkt aus dem registryKey
                if (typ == PaketTyp.Msi)
                {
                    RegistryKey = key;
                    LeseVariablenEin(key, methoden.Logging.Exception);
                    // The last segment of the key path is taken as the instance number; a key name
                    // without a backslash yields the whole name.
                    RegistryInstanznummer = key.Name.Split('\\').Last();
                    LeseProduktEin(key);
                }
                //Sonst der Benutzer Hat die Zip Setup gestartet.
                if (typ == PaketTyp.Zip)
                {
                    RegistryKey = key;
                    RegistryInstanznummer = key.Name.Split('\\').Last();
                    // For archive installs the registry only points to the install folder; the
                    // remaining data comes from the info file inside it.
                    LadeInstallationsinformationenAusDatei(key, methoden);
                }
            }
            catch (Exception ex)
            {
                methoden.Logging.Exception(
                    "Fehler beim Einlesen eines Registrykeys \"" + key.Name + "\": " + ex.Message,
                    ex);
            }
        }

        /// <summary>
        /// Wird benutzt wenn bei den Sprachänderungen bemerkt wird, dass der benutzer ein Produkt aktualisiert das bisher zu keiner Installation gehört hat. 
        /// </summary>
        /// <param name="produkt">
        /// Das eigenständige Produkt das nun der Installation hinzufügt werden soll.
        /// </param>
        public Installation(EinmaligeInstallation produkt) : this()
        {
            Installationsdatum = produkt.Installationsdatum;
            Installationspfad = produkt.Installationspfad;
            // The data path is set to the install path on purpose, because a standalone product
            // carries no separate data path.
            AppDataPfad = produkt.Installationspfad;
            Instanznummer = produkt.Instanznummer;
            ServerInstallation = false;
            InstallierteEigenstaendigeSuite = false;
            SqlInstanzname = null;
            Version = produkt.Version;
            InterneVersion = produkt.InterneVersion;
            StandardXmlVersion = 0;
            DeinstallierbareEigenstaendigeSuite = false;
            SollDesktopSymboleErstellen = false;
            SollComServerRegistrieren = false;
            SollStartMenueEintragErstellen = false;
            SetupSicherungspfad = new ComparablePath();
            Productcode = string.Empty;
            // The product name is shown instead of a suite name, since this instance wraps exactly
            // one standalone product.
            HatAlternativName = true;
            AlternativName = produkt.Produkt;
            Sprachversion = produkt.Sprachversionen;
            ZugewieseneEigenstaendigeProdukte.Add(produkt);
            // The product is recorded twice, as an assigned standalone product and as an installed
            // product info, so both lookups find it.
            InstallierteProdukteInfos.Add(new PackageInfo(produkt.Produkt,
                produkt.Produkt,
                produkt.Version,
                produkt.InterneVersion,
                produkt.SuitKeyName));
        }
        #endregion

        /// <summary>
        /// Registry-Interface über das auf den Registry Key lesend zugegriffen wurde.
        /// </summary>
        public IRegistry RegistryKey
        {
            get;
            set;
        }

        /// <summary>
        /// Ein Name den sich Entwickler eintragen.
        /// </summary>
        public string AlternativName
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das bestimmt ob ein anderer AnzeigeName für die Oberfläche an den Benutzer anstelle des Produktnamens angezeigt wird.
        /// </summary>
        public bool HatAlternativName
        {
            get;
            set;
        }

        /// <summary>
        /// Speicherort, an den Sicherungskopien der Datenbanken geschrieben werden, die von diesem Installationspaket
        /// zuvor ersetzt wurden.
        /// </summary>
        /// <remarks> 
        /// Die Datenbanken sollten jedoch nur beim erfolgreichen Beenden des Setups kopiert werden.
        /// </remarks>
        public ComparablePath SetupSicherungspfad
        {
            get;
            private set;
        }

        /// <summary>
        /// Der Pfad an den die aktiven Ini-Dateien abgelegt werden.
        /// </summary>
        public ComparablePath AppDataPfad
        {
            get;
            set;
        }

        /// <summary>
        /// Der Name der SQL-Instanz in der die zum Produkt gehörenden Datenbanken angelegt sind.
        /// </summary>
        public string SqlInstanzname
        {
            get;
            private set;
        }

        /// <summary>
        /// Signalisiert ob die Installation eine Serverinstallation ist.
        /// </summary>
        public bool ServerInstallation
        {
            get;
            set;
        }

        /// <summary>
        /// Gibt an ob diese Installation im gleichen Verzeichnis wie eine Instanzbehaftete Installation installiert ist wurde.
        /// </summary>
        public bool IstSuiteZuEinerAltenInstallation
        {
            get;
            set;
        }

        /// <summary>
        /// Version des im Paket enthaltenen Standard.xml.
        /// </summary>
        public int StandardXmlVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Gibt an ob eine Standard.xml enthalten ist.
        /// </summary>
        public bool HatStandardXml
        {
            get;
            set;
        }

        /// <summary>
        /// String der die Sprache angibt, in die lokalisierte Anwendungen installiert werden.
        /// </summary>
        public string Sprachversion
        {
            get;
            set;
        }

        /// <summary>
        /// Signalisiert ob das Setup Desktopsymbole erzeugen soll.
        /// </summary>
        public bool SollDesktopSymboleErstellen
        {
            get;
            private set;
        }

        /// <summary>
        /// Flag das signalisiert ob das Setup einen Eintrag im Startmenü erzeugen soll.
        /// </summary>
        public bool SollStartMenueEintragErstellen
        {
            get;
            private set;
        }

        /// <summary>
        /// Flag das signalisiert ob das Setup com server registrieren soll. 
        /// </summary>
        public bool SollComServerRegistrieren
        {
            get;
            private set;
        }

        /// <summary>
        /// Signalisiert ob die Installation eine Eigenstaendige Suite Installation ist.
        /// </summary>
        public bool InstallierteEigenstaendigeSuite
        {
            get;
            set;
        }

        /// <summary>
        /// Liste an Eigenstaendigen Installationen, die der Installation per "Zuweisen" zugeordnet wurden.
        /// </summary>
        public List<EinmaligeInstallation> ZugewieseneEigenstaendigeProdukte
        {
            get;
            set;
        }

        /// <summary>
        /// Der Maximalen Version der von dem Prüfpaket Paket unterstützt wird.
        /// </summary>
        public Version UnterstuetzteElsterVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Die Instanznummer die im Registrykey der Installation gespeichert wurde.
        /// </summary>
        public string RegistryInstanznummer
        {
            get;
            private set;
        }

        /// <summary>
        /// Gibt an ob die eine eigenständige Suite deinstalliert werden kann.
        /// </summary>
        public bool DeinstallierbareEigenstaendigeSuite
        {
            get;
            private set;
        }

        /// <summary>
        /// Each early return leaves the already read path and date in place and the other
        /// properties at their constructor defaults.
        /// </summary>
        private void LadeInstallationsinformationenAusDatei(IRegistry key, ISetupExternalMethods methoden)
        {
            // A missing registry value gives an empty path, which ends the read here.
            Installationspfad = new ComparablePath(HoleKeyValue(key, SetupRegistryWert.Installationspfad));
            if (ComparablePath.IsNullOrEmpty(Installationspfad))
            {
                return;
            }

            try
            {
                // Installationsdatum holen
                var value = HoleKeyValue(key, SetupRegistryWert.Installationsdatum);
                if (!string.IsNullOrEmpty(value))
                {
                    // The date is stored in a fixed German-style format, e.g. "24.12.2020
                    // 13:05:00"; any other layout throws and is only logged.
                    Installationsdatum = DateTime.ParseExact(value, "dd.MM.yyyy HH:mm:ss",
                        CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                methoden.Logging.Exception(
                    "Installationsdatum von Registrykey \"" + key.Name + "\" konnte nicht eingelesen werden: " +
                    ex.Message,
                    ex);
            }

            // Falls das im Registry hinterlegte Installationsverzeichnis nicht mehr gültig ist, wird abgebrochen.
            if (!methoden.FileSystem.DirectoryExists(Installationspfad, false))
            {
                return;
            }

            // The info file is expected at <install>\Setup\Setupinformationen.info.
            var setupInformationenPfad = Installationspfad?.Combine("Setup")?.Combine("Setupinformationen.info");
            if (!methoden.FileSystem.Exists(setupInformationenPfad, null))
            {
                return;
            }

            // The info file is a zip archive; only its first entry is read, as XML.
            var textInformationsDatei = methoden.Zip.OpenZipArchvie(setupInformationenPfad, methoden.Logging);
            if (textInformationsDatei == null)
            {
                return;
            }

            var firstEntry = textInformationsDatei.Entries.FirstOrDefault();
            if (firstEntry == null)
            {
                return;
            }

            using (var stream = new MemoryStream())
            {
                firstEntry.Extract(stream);
                // The stream must be rewound after extraction, or the deserializer would start
                // reading at its end and find nothing.
                stream.Seek(0, SeekOrigin.Begin);
                var installationsinformationen = methoden.Xml.DeserializeModelFromXmlStream<Installationsinformationen>(stream);
                if (installationsinformationen != null)
                {
                    // Paths missing from the file fall back to the path found in the registry, so
                    // both paths are set before mapping.
                    installationsinformationen.Installationspfad =
                        new ComparablePath(installationsinformationen.InstallationspfadAsString ??
                                           Installationspfad.NormalizedPath);
                    installationsinformationen.AppDataPfad =
                        new ComparablePath(installationsinformationen.AppDataPfadAsString ??
                                           Installationspfad.NormalizedPath);
                    MapProperties(installationsinformationen, methoden);
                }
            }
        }

        /// <summary>
        /// Copies the file model onto this instance and adjusts the paths when the folder has been
        /// moved.
        /// </summary>
        private void MapProperties(Installationsinformationen model, ISetupExternalMethods methoden)
        {
            if (ComparablePath.IsNullOrEmpty(Installationspfad) ||
                ComparablePath.IsNullOrEmpty(model.Installationspfad))
            {
                return;
            }

            // The data path is recomputed only when the install path differs and the stored data
            // path no longer exists; otherwise the stored data path is kept even after a move.
            if (!Installationspfad.IsEqual(model.Installationspfad) &&
                !methoden.FileSystem.DirectoryExists(model.AppDataPfad, false))
            {
                methoden.Logging.Log(
                    $"Installationspfad '{Installationspfad}' stimmt nicht mit dem gespeicherten Pfad '{model.Installationspfad}' überein. Passe Installationspfade an.");

                AppDataPfad = methoden.GetAppDataPath(Installationspfad);

                methoden.Logging.Log($"Neuer Installationspfad: '{Installationspfad}'");
                methoden.Logging.Log($"Neuer Datenpfad: '{AppDataPfad}'");
            }
            else
            {
                AppDataPfad = model.AppDataPfad;
            }
            InstallierteEigenstaendigeSuite = model.InstallierteEigenstaendigeSuite;
            Instanznummer = model.Instanznummer;
            ServerInstallation = model.ServerInstallation;
            SqlInstanzname = model.SqlInstanzname;
            Version = model.Version;
            IstEinzelInstallation = model.IstEinzelInstallation;
            EinzelInstallationsName = model.EinzelInstallationsName;
            OffeneProzessePruefen = model.OffeneProzessePruefen;
            KopiereSetupExeBeiServerinstallation = model.KopiereSetupExeBeiServerinstallation;

            // Standalone suites take only the uninstall flag; the version, Standard.xml and
            // shortcut options stay at their defaults.
            if (InstallierteEigenstaendigeSuite)
            {
                DeinstallierbareEigenstaendigeSuite = model.DeinstallierteEigenstaendigeSuite;
            }
            else
            {
                // A missing or empty version string parses as zero. A badly formed one throws, and
                // the constructor then logs the error and abandons the rest of the mapping.
                UnterstuetzteElsterVersion = string.IsNullOrEmpty(model.UnterstuetzteElsterVersion)
                    ? new Version("0.0.0.0")
                    : new Version(model.UnterstuetzteElsterVersion);
                int temp;
                // An unparsable value leaves temp at 0, so the Standard.xml version becomes 0.
                int.TryParse(model.StandardXmlVersion, out temp);
                StandardXmlVersion = temp;
                // Always true in this branch, because the branch runs only for non-standalone
                // installs.
                HatStandardXml = !InstallierteEigenstaendigeSuite;
                SollDesktopSymboleErstellen = model.DesktopIconsErstellen;
                SollComServerRegistrieren = model.ComServerRegistrieren;
                SollStartMenueEintragErstellen = model.StartMenuIconsErstellen;
            }

            InstalliertePackagesInfos = model.PackageInformationen;

            foreach (var packageInfo in InstalliertePackagesInfos)
            {
                // Package paths are set after the data path is final, so the packages see the
                // adjusted path.
                packageInfo.SetInstallationspfade(Installationspfad, AppDataPfad);
            }

            // Marks the install as internal when any package id ends in "intern", ignoring case,
            // e.g. "Lohn.Intern".
            IstIntern = model.PackageInformationen.Any(x => x.Id?.ToLower()?.EndsWith("intern") == true);
            Sprachversion = model.Sprachversion;
        }

        /// <summary>
        /// Reads an MSI install straight from registry values; flags count as set only for the
        /// exact string "true".
        /// </summary>
        private void LeseVariablenEin(IRegistry key, Action<string, Exception> logging)
        {
            InstallierteEigenstaendigeSuite = (HoleKeyValue(key, SetupRegistryWert.InstanzloseSuite) == "true");
            Instanznummer = HoleKeyValue(key, SetupRegistryWert.Instanznummer);
            Installationspfad = new ComparablePath(HoleKeyValue(key, SetupRegistryWert.Installationspfad));
            AppDataPfad = new ComparablePath(HoleKeyValue(key, SetupRegistryWert.AppDataPfad));
            ServerInstallation = (HoleKeyValue(key, SetupRegistryWert.ServerInstallation) == "true");
            SqlInstanzname = HoleKeyValue(key, SetupRegistryWert.SQLInstanzname);
            var version = HoleKeyValue(key, "UnterstuetzteElsterVersion");
            UnterstuetzteElsterVersion = string.IsNullOrEmpty(version) ? new Version("0.0.0.0") : new Version(version);
            try
            {
                // Without a date value ParseExact gets an empty string and throws; this is logged
                // and the date keeps its default.
                Installationsdatum =
                    DateTime.ParseExact(HoleKeyValue(key, SetupRegistryWert.Installationsdatum), "dd.MM.yyyy HH:mm:ss",
                        CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                logging("Installationsdatum von Registrykey \"" + key.Name + "\" konnte nicht eingelesen werden: " + ex.Message,
                    ex);
            }
            Version = HoleKeyValue(key, SetupRegistryWert.Version);
            InterneVersion = HoleKeyValue(key, SetupRegistryWert.InterneVersion);
            int temp;
            int.TryParse(HoleKeyValue(key, SetupRegistryWert.StandardXmlVersion), out temp);
            StandardXmlVersion = temp;
            if (InstallierteEigenstaendigeSuite)
            {
                // The uninstall flag is on unless explicitly "false", so a missing value means the
                // suite can be uninstalled.
                DeinstallierbareEigenstaendigeSuite = (HoleKeyValue(key, SetupRegistryWert.Deinstallierbar) != "false");
            }
            HatStandardXml = !InstallierteEigenstaendigeSuite;
            Sprachversion = HoleKeyValue(key, SetupRegistryWert.Sprachversion);
            SollDesktopSymboleErstellen = (HoleKeyValue(key, SetupRegistryWert.DesktopIconsErstellen) == "true");
            SollComServerRegistrieren = (HoleKeyValue(key, SetupRegistryWert.ComServerRegistrieren) == "true");
            SollStartMenueEintragErstellen = (HoleKeyValue(key, SetupRegistryWert.StartmenuEintraegeErstellen) == "true");
            SetupSicherungspfad = new ComparablePath(HoleKeyValue(key, SetupRegistryWert.SetupSicherungspfad));
            Productcode = HoleKeyValue(key, SetupRegistryWert.Productcode);
        }

        /// <summary>
        /// Builds a multi-line summary with CRLF line endings; package lists are added only when
        /// they are non-empty.
        /// </summary>
        public override string ToString()
        {
            var installationspfad = Installationspfad;
            var appdatapfad = AppDataPfad;
            var instalierteEigenstaendigeSuite = InstallierteEigenstaendigeSuite;
            var instanznummer = Instanznummer;
            var installationsdatum = Installationsdatum;
            var serverInstallation = ServerInstallation;
            var version = Version;
            var sprachversion = Sprachversion;
            var installation = "Installation gefunden: \r\n" +
                               $"Installationspfad:  {installationspfad}\r\n" +
                               $"Appdatapfad:        {appdatapfad}\r\n" +
                               $"Instanzlos:         {instalierteEigenstaendigeSuite}\r\n" +
                               "Nummer:             " + instanznummer + "\r\n" +
                               $"Installationsdatum: {installationsdatum}\r\n" +
                               $"Serverinstallation: {serverInstallation}\r\n" +
                               "Version:            " + version + "\r\n" +
                               "Sprachversion:      " + sprachversion + "\r\n";

            if (InstallierteProdukteInfos?.Any() == true)
            {
                installation += "Produktinfos: \r\n";

                installation += string.Join("\r\n",
                    InstallierteProdukteInfos.Select(x => "\t\t\t\t\t" + x.Id + ": " + x.Version).ToArray());

                installation += "\r\n";
            }

            if (InstallierteMsiPackagesInfos?.Any() == true)
            {
                installation += "Msi Packages: \r\n";

                installation += string.Join("\r\n",
                    InstallierteMsiPackagesInfos.Select(x => "\t\t\t\t\t" + x.Typ).ToArray());

                installation += "\r\n";
            }

            if (InstalliertePackagesInfos?.Any() == true)
            {
                installation += "Archiv Packages: \r\n";

                installation += string.Join("\r\n",
                    InstalliertePackagesInfos.Where(x => x.Installiert).Select(x => "\t\t\t\t\t" + x.Id).ToArray());

                installation += "\r\n";
            }

            return installation;
        }
    }
}
