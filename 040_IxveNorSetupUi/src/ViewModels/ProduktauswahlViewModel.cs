/*
 * Builds the product selection list for the setup UI and fills the engine's installation options
 * and setup action for the chosen installation. One constructor handles uninstalling an
 * EinmaligeInstallation: it marks only the package named in that installation's registry data as
 * installed. The other covers new installs, updates, repairs and uninstalls of a regular
 * installation: it sets options, settles the action, flags downgrades, builds the list and then
 * applies ini file settings. ErstelleKomponentenListe either builds install entries from the
 * engine packages, or fills Engine.PackagesZurDeinstallation from the file database or MSI data
 * and builds uninstall entries from that. The list built in the constructors is what ini settings,
 * the toggles and the "next" check read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper.Setup;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.Models;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.ViewModels
{

    /// <summary>
    /// View model of the product selection dialog; it shares package status fields,
    /// Installationsoptionen and AktuelleSetupAktion with the Engine object, so what it sets there
    /// is what later dialogs see.
    /// </summary>
    public class ProduktauswahlViewModel : ViewModelBase
    {

        // Die bereits vorhandene Installation   
        public Installation AktuelleInstallation { get; set; }
        /// <summary>
        /// Flat list shown in the selection list box. It can hold KomponentenListenEintragViewModel
        /// entries and KomponenteNichtEnthaltenViewModel placeholders. In the install path a
        /// product's feature entries live only in that product's Features and are not added here.
        /// </summary>
        public List<ISlListBoxItemViewModel> KomponentenListenEintraege { get; set; }

        /// <summary>
        /// Konstruktor für Deinstallationsansicht bei Einmaliger Installation
        /// </summary>
        /// <param name="engine">Das Engine-Objekt.</param>
        /// <param name="einmaligeInstallation"></param>
        public ProduktauswahlViewModel(Engine engine, EinmaligeInstallation einmaligeInstallation) : base(engine)
        {
            // For any launch action other than uninstall this constructor returns right after the
            // base call. Every property stays at its default, and no culture handler is
            // registered.
            if (engine.LaunchAction != LaunchAction.Uninstall)
            {
                return;
            }
            // The product combo box is locked, because the installation to remove is fixed by the
            // argument.
            AnpassenErlaubt = false;
            KomponentenListenEintraege = new List<ISlListBoxItemViewModel>();
            MindestVersionWarnTextSichtbarkeit = Visibility.Collapsed;
            // The action is stored on the engine, so AktuelleSetupAktion and the following dialogs
            // report an uninstall.
            Engine.AktuelleSetupAktion = SetupAktion.Deinstallieren;
            NeuInstallationsUntertitelSichtbarkeit = Visibility.Collapsed;
            ExistierendeInstallationUntertitelSichtbarkeit = Visibility.Visible;

            // Erzeuge eine Installation aus den Einstellungen der einmaligen Installation
            AktuelleInstallation = new Installation(einmaligeInstallation);

            // Erzeuge Installationsoptionen aus den Einstellungen der einmaligen Installation
            Engine.Installationsoptionen = new Installationsoptionen
            {
                IstNeuinstallation = false,
                Installationspfad = einmaligeInstallation.Installationspfad,
                AppDataPfad = einmaligeInstallation.Installationspfad,
                Installationsinstanznummer = einmaligeInstallation.Instanznummer,
                GewaehlteEinmaligeInstallation = einmaligeInstallation,
            };

            // Wenn ein Paket installiert wurde, musste es sich um ein Produkt handeln,
            // und keine "normalen" Features; sollten aus der Registry Informationen vorhanden sein,
            // markiere nur das installierte Produkt als ein installiertes,
            // alle anderen Pakete in der Lösung setze als nicht installiert und nicht zu ändern
            var packageId = string.Empty;
            // These hold the first MSI entry and the first product entry from the installation's
            // registry data. Either or both may stay null.
            PackageAusRegistry regMsiPackage = null;
            PackageInfo regProduktPackage = null;
            // The null-conditional plus "?? false" treats a missing MSI list the same as an empty
            // one.
            if (einmaligeInstallation.InstallierteMsiPackagesInfos?.Any() ?? false)
            {
                // Setze das (im Standardfall einzige) MSI-Package, muss ein Produkt sein, das durch die MSI repräsentiert wird
                regMsiPackage = einmaligeInstallation.InstallierteMsiPackagesInfos.FirstOrDefault();
                // For MSI entries the Typ serves as the package id to look for.
                packageId = regMsiPackage?.Typ;
                // Product infos copied into AktuelleInstallation are dropped whenever registry
                // package data exists. ErstelleKomponentenListeFuerDeinstallation later chooses
                // its MSI path based on whether these lists are empty.
                AktuelleInstallation.InstallierteProdukteInfos.Clear();
            }
            // Runs after the MSI block, so when both lists have entries the product package's Id
            // overwrites the MSI Typ. For example, an MSI Typ "A" and a product Id "B" end with
            // packageId "B".
            if (einmaligeInstallation.InstalliertePackagesInfos?.Any() ?? false)
            {
                // Setze das (im Standardfall einzige) Produkt-Package mit Installationsstatus
                regProduktPackage = einmaligeInstallation.InstalliertePackagesInfos.FirstOrDefault();
                // Only this branch sets regProduktPackage, which later supplies version and path
                // data for the found package.
                packageId = regProduktPackage?.Id;
                AktuelleInstallation.InstallierteProdukteInfos.Clear();
            }

            // Prüfe, ob ein zur Installation zugeordnetes Package gefunden wurde, das dann in der Auswahlliste markiert werden muss
            if(!string.IsNullOrEmpty(packageId))
            {
                // Setze alle Packages auf "nicht installiert"
                foreach (var nichtInstallierterPacket in PackageHelper.ZuInstallieren(engine.Packages).Where(x => x.Id != packageId))
                {
                    // Every package returned by PackageHelper.ZuInstallieren, except the one with
                    // the registry id, is reset to not installed with nothing planned. That way
                    // only the registry package can take part in the uninstall.
                    nichtInstallierterPacket.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                    nichtInstallierterPacket.GeplanterStatus = GeplanterStatus.Nichts;
                    nichtInstallierterPacket.Operation = GeplanteOperation.Nichts;
                }

                // Suche in den regulären installierbaren Packages das gefundene Paket und markiere es als "installiert"
                var gefundenesPackage = engine.PackagesMitEigenerProduktInstanz.FirstOrDefault(x => x.Id == packageId);
                if (gefundenesPackage == null)
                {
                    // This early return also skips the culture handler registration at the end of
                    // the constructor.
                    return;
                }

                // Setze die Paketinformationen
                if (regProduktPackage != null)
                {
                    // Both version strings go through the Version(string) constructor, which
                    // throws when a string is null or not in version format.
                    gefundenesPackage.InstallierteAnzeigeVersion = new Version(regProduktPackage.Version);
                    gefundenesPackage.InstallierteVersion = new Version(regProduktPackage.InterneVersion);
                    gefundenesPackage.InstallationsPfad = einmaligeInstallation.Installationspfad;
                    gefundenesPackage.AktuellerStatus = AktuellerStatus.Installiert;
                }

                // Erzeuge Komponentenliste
                if (engine.LaunchAction == LaunchAction.Uninstall)
                {
                    gefundenesPackage.GeplanterStatus = GeplanterStatus.Deinstallieren;
                }
                // Because the launch action is uninstall, ErstelleKomponentenListe hands over to
                // ErstelleKomponentenListeFuerDeinstallation. That method works from
                // AktuelleInstallation, not from the list passed here.
                ErstelleKomponentenListe(new List<Package> { gefundenesPackage });
            }

            // Laden der Sprache ablegen
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != "Culture")
                {
                    return;
                }
                SetPropertyChanged(nameof(InstallationsUntertitel));
                SetPropertyChanged(nameof(InstallationsTitel));
            };
        }

        /// <summary>
        /// General constructor. A null installation means a new install, and AnpassenErlaubt starts
        /// true so the product choice can be changed.
        /// </summary>
        public ProduktauswahlViewModel(Engine engine, Installation aktuelleInstallation = null) : base(engine)
        {
            // Logging
            var aktuelleInstallationAnzeige = aktuelleInstallation == null
                                              ? "neue Installation"
                                              : aktuelleInstallation.Installationspfad?.NormalizedPath;
            engine.Methoden.Logging.Log($"Öffne Produktauswahl für {aktuelleInstallationAnzeige}");

            // comboBox zur Wahl des Produktes darf anfangs verändert werden.
            AnpassenErlaubt = true;
            // The property keeps the installation that was passed in, even if the install path
            // parameter later selects another one. For example, a null argument plus a matching
            // path parameter yields options for the found installation, while AktuelleInstallation
            // and the titles still describe a new install.
            AktuelleInstallation = aktuelleInstallation;
            KomponentenListenEintraege = new List<ISlListBoxItemViewModel>();
            MindestVersionWarnTextSichtbarkeit = Visibility.Collapsed;
            // The passed installation goes to Engine.SetzeAktuelleStatus before any path parameter
            // lookup.
            Engine.SetzeAktuelleStatus(AktuelleInstallation);

            //Wenn Parameter InstallationsPfad vorhanden, dann wird die Installation anhand des Installationspfades ermittelt
            if (engine.MitInstallationsPfadParamterGestartet)
            {
                // The existing installation is chosen by comparing paths with the start parameter.
                // If nothing matches, the local variable becomes null and SetInstallationsoptionen
                // builds new-install options.
                aktuelleInstallation = engine.VorhandeneInstallationen.FirstOrDefault(i => i.Installationspfad?.Equals(engine.InstallationsPfadParamter) ?? false);
                //Wenn Parameter InstallationsPfad vorhanden, darf die ComboBox nicht verwendet werden bzw. soll der Wert dem Parameter entsprechen
                AnpassenErlaubt = false;
            }
            // A start with ini file settings always counts as a new installation, whatever the
            // current setup action is. This is the only place that sets the get-only
            // IstNeuinstallation; the uninstall constructor leaves it false.
            IstNeuinstallation = Engine.AktuelleSetupAktion == SetupAktion.Installieren || engine.MitIniDateiEinstellungenGestartet;
            // The options must exist before the component list is built, because later steps such
            // as UebernehmeIniEinstellungen replace or read Engine.Installationsoptionen.
            SetInstallationsoptionen(engine, aktuelleInstallation);

            if (IstNeuinstallation)
            {
                NeuInstallationsUntertitelSichtbarkeit = Visibility.Visible;
                ExistierendeInstallationUntertitelSichtbarkeit = Visibility.Collapsed;
            }
            // Checked after the new-install branch, so an uninstall action always ends with the
            // existing installation subtitle visible.
            if (Engine.AktuelleSetupAktion == SetupAktion.Deinstallieren)
            {
                NeuInstallationsUntertitelSichtbarkeit = Visibility.Collapsed;
                ExistierendeInstallationUntertitelSichtbarkeit = Visibility.Visible;
            }

            // For update and repair, SetAktualisierenOptionen settles whether the action is an
            // update or a repair, and it may lock the selection.
            if (Engine.AktuelleSetupAktion == SetupAktion.Aktualisieren || Engine.AktuelleSetupAktion == SetupAktion.Reparieren)
            {
                SetAktualisierenOptionen();
            }

            // Wenn die Version des Setups älter ist (Downgrade), alle Packages als Downgrade markieren
            if(AktuelleInstallation != null)
            {
                // Throws through the Version(string) constructor if the stored version is not a
                // valid version string.
                var aktuelleSuiteVersion = new Version(AktuelleInstallation.Version);
                if (Engine.Setupinformationen.Version < aktuelleSuiteVersion && string.IsNullOrWhiteSpace(Engine.Setupinformationen.KompatibleSetupVersion))
                {
                    // Alle Pakete und Features durchgehen und Operation auf Downgrade setzen
                    PackageHelper.AllePackagesUndFeatures(engine.Packages).ForEach(x => x.Operation = GeplanteOperation.Downgrade);
                }
            }

            // Builds entries from all engine packages. For an uninstall launch this goes to the
            // uninstall path instead.
            ErstelleKomponentenListe(engine.Packages);

            if (engine.MitIniDateiEinstellungenGestartet)
            {
                // Runs after the list is built, because SetzeKomponentenEinstellungenAusIniDatei
                // selects entries from KomponentenListenEintraege.
                UebernehmeIniEinstellungen(engine);
            }

            // Laden der Sprache ablegen
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != "Culture")
                {
                    return;
                }
                SetPropertyChanged(nameof(InstallationsUntertitel));
                SetPropertyChanged(nameof(InstallationsTitel));
            };
        }

        /// <summary>
        /// Installationsoptionen auf Basis der aktuellen Installation setzen
        /// </summary>
        /// <param name="engine">Ui Engine</param>
        /// <param name="aktuelleInstallation">Aktuelle Installation</param>
        private void SetInstallationsoptionen(Engine engine, Installation aktuelleInstallation = null)
        {
            // ProgramFiles-Pfad
            var programFilesPath = engine.Methoden.FileSystem.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            // Neu-Installation?
            if (aktuelleInstallation == null || engine.MitIniDateiEinstellungenGestartet)
            {
                // Default path: the Program Files folder combined with the configured installation
                // folder, or "IxveNor Software" when none is set. A start parameter path
                // overrides it.
                var installationsPfad = !Engine.MitInstallationsPfadParamterGestartet
                                        ? programFilesPath?.Combine(engine.Setupinformationen.Installationsordner?.NormalizedPath ?? "IxveNor Software")
                                        : Engine.InstallationsPfadParamter;

                // New-install defaults are a server single-seat installation with COM registration
                // and shortcuts, and the next free instance number. SQL fields come from the
                // setup's database defaults when those exist. In an ini start
                // GewaehlteInstallation may still be set, and UebernehmeIniEinstellungen later
                // replaces this object completely.
                Engine.Installationsoptionen = new Installationsoptionen
                {
                    GewaehlteInstallation = aktuelleInstallation,
                    IstNeuinstallation = true,
                    SollComServerRegistrieren = true,
                    SollDesktopSymboleErstellen = true,
                    SollStartMenueEintragErstellen = true,
                    ServerInstallation = true,
                    IstServerEinzelplatzInstallation = true,
                    IstArbeitsplatzInstallation = false,
                    Installationsinstanznummer = VorhandeneInstallationenHelper.FreieInstanznummer(Engine.VorhandeneInstallationen).ToString(),
                    Installationspfad = installationsPfad,
                    AppDataPfad = engine.Methoden.GetAppDataPath(installationsPfad),
                    IniDatenVerzeichnis = new ComparablePath(),
                    SqlInstanzname = Engine.Setupinformationen.DatenbankEinstellungen?.StandardInstanzname,
                    SqlPasswort = Engine.Setupinformationen.DatenbankEinstellungen?.StandardPasswort,
                    SqlBenutzerName = Engine.Setupinformationen.DatenbankEinstellungen?.StandardBenutzername,
                    SqlLogin = "0",
                    SqlEinbenutzermodus = "1",
                };
                // The existing-installation branch below must not run for new installs, even when
                // aktuelleInstallation is non-null in an ini start.
                return;
            }
            
            // Installation schon vorhanden
            // Wenn die aktuelle Installation eine neue Installation ist, müssen erneut die Installationsoptionen gesetzt werden
            if (Engine.Installationsoptionen == null || Engine.Installationsoptionen.Installationsinstanznummer != aktuelleInstallation.Instanznummer)
            {
                // Options are rebuilt only when none exist or they belong to a different instance
                // number. Options already built for the same instance stay as they are. Server
                // single-seat mirrors ServerInstallation, and a workstation install is its
                // negation.
                Engine.Installationsoptionen = new Installationsoptionen
                {
                    GewaehlteInstallation = aktuelleInstallation,
                    IstNeuinstallation = false,
                    Installationspfad = aktuelleInstallation.Installationspfad,
                    AppDataPfad = aktuelleInstallation.AppDataPfad,
                    SollDesktopSymboleErstellen = aktuelleInstallation.SollDesktopSymboleErstellen,
                    SollStartMenueEintragErstellen = aktuelleInstallation.SollStartMenueEintragErstellen,
                    SollComServerRegistrieren = aktuelleInstallation.SollComServerRegistrieren,
                    ServerInstallation = aktuelleInstallation.ServerInstallation,
                    IstServerEinzelplatzInstallation = aktuelleInstallation.ServerInstallation,
                    IstArbeitsplatzInstallation = !aktuelleInstallation.ServerInstallation,
                    Installationsinstanznummer = aktuelleInstallation.Instanznummer,
                    InstanzloseSuite = aktuelleInstallation.InstallierteEigenstaendigeSuite,
                    IstSuiteZuEinerAltenInstallation = aktuelleInstallation.IstSuiteZuEinerAltenInstallation,
                    IniDatenVerzeichnis = new ComparablePath(),
                    SqlInstanzname = Engine.Setupinformationen.DatenbankEinstellungen?.StandardInstanzname,
                    SqlPasswort = Engine.Setupinformationen.DatenbankEinstellungen?.StandardPasswort,
                    SqlBenutzerName = Engine.Setupinformationen.DatenbankEinstellungen?.StandardBenutzername,
                    SqlLogin = "0",
                    SqlEinbenutzermodus = "1",
                };
            }
        }

        /// <summary>
        /// Fills the display fields for an existing installation and decides between update and
        /// repair. It may also show the minimum-version warning and lock the product choice.
        /// </summary>
        private void SetAktualisierenOptionen()
        {
            NeuInstallationsUntertitelSichtbarkeit = Visibility.Collapsed;
            ExistierendeInstallationUntertitelSichtbarkeit = Visibility.Visible;

            // Without an installation only the subtitles switch, and the current setup action
            // stays unchanged.
            if (AktuelleInstallation == null)
            {
                return;
            }

            // Die Aktion ist immer ein Update, wenn man von der alten Suite (ohne InstallationsOrdner) auf die neue wechselt
            if (AktuelleInstallation.IstSuiteZuEinerAltenInstallation)
            {
                // Moving from an old-style suite to this setup counts as an update.
                Engine.AktuelleSetupAktion = SetupAktion.Aktualisieren;
            }

            // A different language version of the installed product also counts as an update.
            if (AktuelleInstallation.Sprachversion != Engine.Setupinformationen.Sprachversion.Name)
            {
                Engine.AktuelleSetupAktion = SetupAktion.Aktualisieren;
            }

            ExistierenderInstallationspfad = AktuelleInstallation.Installationspfad;
            IstServerinstallation = AktuelleInstallation.ServerInstallation;
            var version = new Version(AktuelleInstallation.Version);
            // Old-style suites show the long version form, all others the short one.
            ExistierendeInstallationVersionNummer = AktuelleInstallation.IstSuiteZuEinerAltenInstallation ? version.ToLongString() : version.ToShortString();

            // StandardXml ist vorhanden, aber neue Installation verträgt übergebene Version nicht 
            if (AktuelleInstallation.HatStandardXml && !string.IsNullOrEmpty(Engine.Setupinformationen.MindestVersionStandardXml) && int.Parse(Engine.Setupinformationen.MindestVersionStandardXml) > AktuelleInstallation.StandardXmlVersion)
            {
                // int.Parse throws if MindestVersionStandardXml is not an integer. For example, a
                // minimum of "3" against an installed StandardXmlVersion of 2 shows the warning
                // and blocks further changes to the product choice.
                MindestVersionWarnTextSichtbarkeit = Visibility.Visible;
                AnpassenErlaubt = false;
            }
            else
            {
                if (Engine.Setupinformationen.Version == version)
                {
                    Engine.AktuelleSetupAktion = SetupAktion.Reparieren;
                }
                else
                {
                    Engine.AktuelleSetupAktion = SetupAktion.Aktualisieren;
                }
            }
        }

        /// <summary>
        /// Soll nach Produktauswahl gewechselt werden
        /// </summary>
        public bool AnpassenErlaubt { get; set; }

        /// <summary>
        /// Selects every changeable product and feature entry.
        /// </summary>
        public void ToggleAlleProdukteAn()
        {
            ToggleAlleProdukte(true);
        }

        /// <summary>
        /// Deselects every changeable product and feature entry.
        /// </summary>
        public void ToggleAlleProdukteAus()
        {
            ToggleAlleProdukte(false);
        }

        /// <summary>
        /// Only KomponentenListenEintragViewModel entries are changed, and placeholders are
        /// skipped. Features are toggled by their own IstAenderbar flag, even when their product
        /// entry is not changeable.
        /// </summary>
        private void ToggleAlleProdukte(bool wert)
        {
            foreach (var komponentenListenEintrag in KomponentenListenEintraege)
            {
                if (!(komponentenListenEintrag is KomponentenListenEintragViewModel))
                {
                    continue;
                }
                var eintrag = (KomponentenListenEintragViewModel)komponentenListenEintrag;
                if (eintrag.IstAenderbar)
                {
                    eintrag.IstAusgewaehlt = wert;
                }
                foreach (var feature in eintrag.Features)
                {
                    if (feature.IstAenderbar)
                    {
                        feature.IstAusgewaehlt = wert;
                    }
                }
            }
        }

        /// <summary>
        /// Set once in the general constructor and never changed afterwards.
        /// </summary>
        public bool IstNeuinstallation { get; }

        public string ExistierendeInstallationVersionNummer { get; set; }

        public Visibility NeuInstallationsUntertitelSichtbarkeit { get; set; }

        public Visibility ExistierendeInstallationUntertitelSichtbarkeit { get; set; }

        public ComparablePath ExistierenderInstallationspfad { get; set; }

        public Visibility MindestVersionWarnTextSichtbarkeit { get; set; }

        /// <summary>
        /// Reads through to the engine each time, so it reflects changes made by
        /// SetAktualisierenOptionen.
        /// </summary>
        public SetupAktion AktuelleSetupAktion => Engine.AktuelleSetupAktion;

        /// <summary>
        /// Written by CheckNaechsterDialogKannGeoeffnetWerden, which also raises the change
        /// notification for it.
        /// </summary>
        public bool NaechsterDialogKannGeoeffnetWerden { get; set; }

        public bool IstServerinstallation { get; set; }

        /// <summary>
        /// Two lines joined by Environment.NewLine: the translated install path line, then the
        /// server or workstation text. With no current installation the subtitle is empty.
        /// </summary>
        public string InstallationsUntertitel
        {
            get
            {
                if (AktuelleInstallation == null)
                {
                    return string.Empty;
                }

                var pfad = AktuelleInstallation.Installationspfad;
                // An empty or missing path is shown as "???" rather than formatted as blank.
                if (string.IsNullOrWhiteSpace(pfad?.NormalizedPath))
                {
                    pfad = new ComparablePath("???");
                }
                var st = string.Format(UebersetzungsHelper.Uebersetzung("AuswahlUntertitelInstallationsPfad"), pfad);
                var text = AktuelleInstallation.ServerInstallation ? UebersetzungsHelper.Uebersetzung("InstallationsartServerEinzelplatzText") : UebersetzungsHelper.Uebersetzung("InstallationsartArbeitsplatzText");
                return string.Join(Environment.NewLine, st, text);
            }
        }

        /// <summary>
        /// New installs get a "first" or "further" install title. Existing ones get the update,
        /// repair or downgrade title formatted with the version. The setup's own version is used
        /// when no installation is set.
        /// </summary>
        public string InstallationsTitel
        {
            get
            {
                var istNeuinstallation = IstNeuinstallation;
                // Counts both installation kinds together. For example, one regular and no single
                // installations give 1, which is not more than 1, so the first-install title is
                // used.
                var mehrereInstallationen = Engine.VorhandeneInstallationen.Count + Engine.VorhandeneEinmaligeInstallationen.Count > 1;
                var installationsversion = AktuelleInstallation == null
                                           ? Engine.Setupinformationen.Version.ToShortString()
                                           : new Version(AktuelleInstallation.Version).ToShortString();

                // Covers a short version string that comes out empty.
                if (string.IsNullOrWhiteSpace(installationsversion))
                {
                    installationsversion = "???";
                }
                var installationsPfadAnzeigeStandard = UebersetzungsHelper.Uebersetzung("AuswahlInstallationAktualisierenTitel");
                if (Engine.LaunchAction == LaunchAction.Repair)
                {
                    installationsPfadAnzeigeStandard = UebersetzungsHelper.Uebersetzung("AuswahlInstallationReparaturTitel");
                }

                // A downgrade anywhere in packages or features overrides the new-install title,
                // and it overrides the repair or update title.
                if (PackageHelper.AllePackagesUndFeatures(Engine.Packages).Any(x => x.Operation == GeplanteOperation.Downgrade))
                {
                    installationsPfadAnzeigeStandard = UebersetzungsHelper.Uebersetzung("AuswahlInstallationDowngradeTitel");
                    istNeuinstallation = false;
                }
                if (istNeuinstallation)
                {
                    if (!mehrereInstallationen)
                    {
                        return UebersetzungsHelper.Uebersetzung("AuswahlErsteNeuinstallationTitel");
                    }
                    return UebersetzungsHelper.Uebersetzung("AuswahlWeitereNeuinstallationTitel");
                }
                // If the translation is missing, the "{0}" fallback shows just the version.
                return string.Format(installationsPfadAnzeigeStandard ?? "{0}", installationsversion);
            }
        }

        #region Deinstallations-Packages

        /// <summary>
        /// Walks a package tree through Features and Requires. Any node whose Id appears in
        /// packagesWithState takes that entry's current status and is planned for uninstall. Nodes
        /// without a match keep their state but are still searched below.
        /// </summary>
        private void SetzeStatusAusPackagesDeep(Package package, List<Package> packagesWithState)
        {
            var emergedPackage = packagesWithState.FirstOrDefault(x => x.Id == package.Id);
            if(emergedPackage != null)
            {
                package.AktuellerStatus = emergedPackage.AktuellerStatus;
                package.GeplanterStatus = GeplanterStatus.Deinstallieren;
            }
            if(package.Features != null)
            {
                foreach (var feature in package.Features)
                {
                    SetzeStatusAusPackagesDeep(feature, packagesWithState);
                }
            }
            if (package.Requires != null)
            {
                foreach (var required in package.Requires)
                {
                    SetzeStatusAusPackagesDeep(required, packagesWithState);
                }
            }
        }

        /// <summary>
        /// Fills Engine.PackagesZurDeinstallation from the packages stored for the installation.
        /// Suite packages all have their own product instance. A single feature package becomes a
        /// selectable product. Anything else is rebuilt from the package settings stored for the
        /// instance.
        /// </summary>
        private void SetDeinstallationPackages(List<Package> installationPackages)
        {
            //Wenn das ganze hier zutrifft, dann ist es eine Suite und wir müssen die Deinstallation haarklein planen
            if (installationPackages.Count > 0 && installationPackages.All(p => p.EigeneProduktInstanz != null))
            {
                // A suite with exactly one package is removed as a whole, with no path check.
                if (installationPackages.Count == 1)
                {
                    Engine.PackagesZurDeinstallation = installationPackages;
                    return;
                }
                // Each package's own instance path, with setup variables replaced, is compared
                // with the current install path. AktuelleInstallation is non-null here because
                // ErstelleKomponentenListeFuerDeinstallation returns early without it.
                var packages = installationPackages.Where(p => new ComparablePath(Engine.ErsetzePfadVariablenDurchWerteAusDemSetup(p.EigeneProduktInstanz.Installationspfad?.NormalizedPath)).IsEqual(AktuelleInstallation.Installationspfad)).ToList();
                if (packages.Any())
                {
                    Engine.PackagesZurDeinstallation = packages;
                    return;
                }
                // If no package path matches, every suite package is kept.
                Engine.PackagesZurDeinstallation = installationPackages;
                return;
            }

            if (installationPackages.Count == 1 && installationPackages.First().IstFeature)
            {
                // A lone feature is marked selectable, so
                // ErstelleKomponentenEintragFuerDeinstallation creates a product entry for it.
                installationPackages.First().IstWaehlbaresProdukt = true;
                Engine.PackagesZurDeinstallation = installationPackages;
                return;
            }

            //Alle anderen müssen nun aus ihrer eigenen Packages.xml auf dem Installationsstand zusammengetragen werden
            var packagesEinstellungenVorhanden = Engine.Methoden.FileDatabase.LoadSetupinformationenPackageEinstellungen(AktuelleInstallation.Instanznummer, Engine.Methoden.Logging);
            // The packages are rebuilt from the stored Packages.xml settings of this instance
            // number, not from the zip list passed in.
            Engine.PackagesZurDeinstallation = Engine.ErzeugePackages(null, null, packagesEinstellungenVorhanden);
        }

        /// <summary>
        /// On intern installations, a package is dropped when another package's Id starts with its
        /// Id and ends with "intern". For example, "Modul" is removed when "ModulIntern" is
        /// present. On other installations every package ending with "intern" is dropped, compared
        /// in lower case. Null packages are always dropped.
        /// </summary>
        private void RemoveInternDeinstallationPackages()
        {
            var istIntern = AktuelleInstallation?.IstIntern ?? false;
            // The lambda reads the list as it was before filtering, because the new list is only
            // assigned after ToList finishes.
            Engine.PackagesZurDeinstallation = Engine.PackagesZurDeinstallation.Where(package =>
            {
                if (package == null)
                {
                    return false;
                }
                if (istIntern && Engine.PackagesZurDeinstallation.Any(x => x != null
                                                                           && x.Id?.StartsWith(package.Id) == true
                                                                           && x.Id?.ToLower()?.EndsWith("intern") == true
                                                                           && !ReferenceEquals(x, package)))
                {
                    return false;
                }
                if (!istIntern && package.Id?.ToLower()?.EndsWith("intern") == true)
                {
                    return false;
                }

                return true;
            }).ToList();
        }

        /// <summary>
        /// Die Deinstallationspakete müssen anhand ihrer Paketabhängigkeiten gruppiert werden.
        /// (Bspw. Modulservice ist von Modul abhängig.) So können die abhängigen Pakete separat
        /// angezeigt werden.
        /// </summary>
        /// <param name="komponenteViewModelList">Liste der Komponenten für die Deinstallation</param>
        private void SetDependentDeinstallationPackagesAndOrder(List<KomponentenListenEintragViewModel> komponenteViewModelList)
        {
            foreach (var package in Engine.PackagesZurDeinstallation)
            {
                if (!string.IsNullOrEmpty(package.AbhaengigeInstallation))
                {
                    var parentPackage = Engine.PackagesZurDeinstallation.FirstOrDefault(x => x.Id == package.AbhaengigeInstallation);
                    if (parentPackage != null)
                    {
                        // The dependents list is created on first use and appended to on each
                        // call.
                        parentPackage.AbhaengigePackages = parentPackage.AbhaengigePackages ?? new List<Package>();
                        parentPackage.AbhaengigePackages.Add(package);
                    }
                }
            }

            //Liste nach der angegebenen Position sortieren in der products.xml
            foreach (var package in Engine.PackagesZurDeinstallation.OrderBy(x => Math.Abs(x.Position)))
            {
                if (package.DarfNichtInstalliertWerden)
                {
                    continue;
                }
                if (package.IstEigenstaendigeInstallation)
                {
                    continue;
                }
                komponenteViewModelList.AddRange(ErstelleKomponentenEintragFuerDeinstallation(package));
            }
        }

        /// <summary>
        /// Uninstall list for the installation. If it has MSI or product registry data, the MSI
        /// path is used. Otherwise zip packages from the file database are planned, filtered,
        /// linked and turned into entries.
        /// </summary>
        private void ErstelleKomponentenListeFuerDeinstallation()
        {
            if (AktuelleInstallation == null)
            {
                return;
            }
            // Either non-empty list is enough to choose the MSI path.
            if (AktuelleInstallation.InstallierteMsiPackagesInfos.Any() || AktuelleInstallation.InstallierteProdukteInfos.Any())
            {
                ErstelleKomponentenListeFuerDeinstallationMsi();
                return;
            }

            var komponenteViewModelList = new List<KomponentenListenEintragViewModel>();
            var aktuellePackages = Engine.Methoden.FileDatabase.LoadSetupinformationenPackages(AktuelleInstallation.Instanznummer, Engine.Methoden.Logging);
            // Only zip packages take part in this path.
            aktuellePackages.RemoveAll(x => x.Type != PaketTyp.Zip);
            SetDeinstallationPackages(aktuellePackages);
            // Walks the packages chosen by SetDeinstallationPackages, using the zip list loaded
            // above as the status source.
            foreach (var emergedPackage in Engine.PackagesZurDeinstallation)
            {
                SetzeStatusAusPackagesDeep(emergedPackage, aktuellePackages);
            }

            // Intern filtering must happen before the dependency linking, so that dropped packages
            // are neither linked nor listed.
            RemoveInternDeinstallationPackages();
            SetDependentDeinstallationPackagesAndOrder(komponenteViewModelList);

            // Every entry receives the same shared list, so each can reach its siblings.
            foreach (var komponenteViewModel in komponenteViewModelList)
            {
                komponenteViewModel.AlleKomponentenListenEintraege = komponenteViewModelList;
            }
        }

        /// <summary>
        /// Creates an installed package planned for removal and typed as MSI, using the installed
        /// suite version. The Version constructor throws if that version string is invalid.
        /// </summary>
        private Package CreateMsiDeinstallationPackage(PackageEinstellungen einstellungen)
        {

            return new Package(einstellungen, false, new Version(AktuelleInstallation.Version))
            {
                AktuellerStatus = AktuellerStatus.Installiert,
                GeplanterStatus = GeplanterStatus.Deinstallieren,
                Type = PaketTyp.Msi,
            };
        }

        /// <summary>
        /// Fügt die zwingend erforderlichen Deinstallationspakete basierend auf den Einstellungen in der Packages.xml hinzu
        /// (Die Pakete, bei denen keine Installation mehr vorhanden ist, werden nur für die korrekte Deinstallationsreihenfolge benötigt,
        /// da PackageHelper.WerKannNichtDeinstalliertWerden nur auf den MSI-Paketen den Deinstallationsschutz durchführt.)
        /// Hintergrund: Ohne die Info, dass das alte Format der Packages.xml in der Datenbank vorhanden ist, kann nicht unterschieden werden
        /// ob ein Paket in der Registry existiert, weil es entsprechend in den alten, oder den neuen Einstellungen enthalten ist.
        /// </summary>
        /// <param name="info">Die aktuelle MSI-Installation, deren Abhängigkeiten ermittelt werden</param>
        /// <param name="infos">Die Packages.xml aus der Datenbank</param>
        /// <param name="pseudoPackage">Das Pseudo-Package (Produkt), für dessen Installation ggf. weitere benötigt werden</param>
        /// <param name="requiredPackages">Das Pseudo-Required (Paket) für dessen Installation noch weitere benötigt werden</param>
        private void AddRequiredMsiPackages(PackageEinstellungen info, List<PackageEinstellungen> infos, Package pseudoPackage, List<Package> requiredPackages)
        {
            // A require is added only if the registry lists an MSI of that Typ and the settings
            // contain it. Each match is attached to the pseudo package and also recorded, so the
            // caller can drop it from the top level.
            foreach (var require in info.Einstellungen.Requires)
            {
                if (!AktuelleInstallation.InstallierteMsiPackagesInfos.Any(x => x.Typ == require))
                {
                    continue;
                }
                var requiredEinstellungen = infos.FirstOrDefault(x => x.Typ == require);
                if (requiredEinstellungen == null)
                {
                    continue;
                }
                var requiredPackage = CreateMsiDeinstallationPackage(requiredEinstellungen);
                pseudoPackage.Requires.Add(requiredPackage);
                requiredPackages.Add(requiredPackage);
            }
        }

        /// <summary>
        /// Fügt die zwingend erforderlichen Deinstallationspakete basierend auf den Einstellungen in der Packages.xml hinzu
        /// </summary>
        /// <param name="info">Die aktuelle MSI-Installation, deren Abhängigkeiten ermittelt werden</param>
        /// <param name="infos">Die Packages.xml aus der Datenbank</param>
        /// <param name="pseudoPackage">Das Pseudo-Package (Produkt), für dessen Installation ggf. weitere benötigt werden</param>
        /// <param name="featuredPackages">Das Pseudo-Feature (Paket) für dessen Installation noch weitere benötigt werden</param>
        private void AddFeaturedMsiPackages(PackageEinstellungen info, List<PackageEinstellungen> infos, Package pseudoPackage, List<Package> featuredPackages)
        {
            foreach (var feature in info.Einstellungen.Features)
            {
                //Jetzt prüfen wir die Modul-Logik, die es aus nicht ersichtlichen Gründen gibt (Bsp FreierDatenbankTransfer)
                //Vom grundsätzlichen dürfen auch keine "Geister-Features" auftreten, d.h. Paket X soll auch zum Produkt
                //gehören, aber es steht kein Eintrag in der Registry, weil es wegen was-auch-immer nicht gemacht wird
                if (!AktuelleInstallation.InstallierteMsiPackagesInfos.Any(x => x.Typ == feature || x.Typ + "modul" == feature)
                    && !AktuelleInstallation.InstallierteProdukteInfos.Any(x => x.Id == feature || x.Id + "modul" == feature))
                {
                    continue;
                }
                var requiredEinstellungen = infos.FirstOrDefault(x => x.Typ == feature);
                if (requiredEinstellungen == null)
                {
                    continue;
                }
                var requiredPackage = CreateMsiDeinstallationPackage(requiredEinstellungen);
                pseudoPackage.Features.Add(requiredPackage);
                featuredPackages.Add(requiredPackage);
            }
        }

        /// <summary>
        /// One top-level package per registry MSI entry. Types missing from the settings get a bare
        /// MSI package with their Typ as Id. Known types already attached as require or feature of
        /// an earlier entry are skipped. All others become pseudo packages with their requires and
        /// features attached.
        /// </summary>
        private void SetMsiPackagesForDeinstallation(List<PackageEinstellungen> infos, List<Package> requiredPackages, List<Package> featuredPackages)
        {
            foreach (var msiPackage in AktuelleInstallation.InstallierteMsiPackagesInfos)
            {
                var info = infos.FirstOrDefault(x => x.Typ == msiPackage.Typ);
                if (info == null)
                {
                    // The bare package takes its version from the installed suite, so an invalid
                    // version string throws here as well.
                    Engine.PackagesZurDeinstallation.Add(new Package()
                    {
                        AktuellerStatus = AktuellerStatus.Installiert,
                        GeplanterStatus = GeplanterStatus.Deinstallieren,
                        Version = new Version(AktuelleInstallation.Version),
                        Type = PaketTyp.Msi,
                        Id = msiPackage.Typ,
                    });
                }
                else if (!requiredPackages.Any(x => x.Id == info.Typ)
                    && !featuredPackages.Any(x => x.Id == info.Typ))
                {
                    // Types seen before their parent are still added here.
                    // ErstelleKomponentenListeFuerDeinstallationMsi removes them afterwards by Id.
                    var pseudoPackage = CreateMsiDeinstallationPackage(info);
                    AddRequiredMsiPackages(info, infos, pseudoPackage, requiredPackages);
                    AddFeaturedMsiPackages(info, infos, pseudoPackage, featuredPackages);
                    Engine.PackagesZurDeinstallation.Add(pseudoPackage);
                }
            }
        }

        /// <summary>
        /// Builds the uninstall list from registry MSI and product data, matched against the stored
        /// package settings. It then removes nested, typeless and intern-filtered packages and
        /// creates entries ordered by absolute position.
        /// </summary>
        private void ErstelleKomponentenListeFuerDeinstallationMsi()
        {
            //Die in der Packages-Datei vorhandenen Packages können in der alten Variante vorliegen -> und deswegen checkt PackageHelper.WerKannIstNichtZu zwei Varianten
            var aktuellePackagesEinstellungen = Engine.Methoden.FileDatabase.LoadSetupinformationenPackageEinstellungen(Engine.Methoden.Logging);
            var featuredPackages = new List<Package>();
            var requiredPackages = new List<Package>();
            // The list is reset here, because SetMsiPackagesForDeinstallation only appends to it.
            Engine.PackagesZurDeinstallation = new List<Package>();

            SetMsiPackagesForDeinstallation(aktuellePackagesEinstellungen, requiredPackages, featuredPackages);

            // Product infos are matched by Id against the Typ in the settings. Products without
            // settings are skipped.
            foreach (var produkteInfo in AktuelleInstallation.InstallierteProdukteInfos)
            {
                var info = aktuellePackagesEinstellungen.FirstOrDefault(x => x.Typ == produkteInfo.Id);
                if (info == null)
                {
                    continue;
                }
                var package = new Package(info, false, new Version(AktuelleInstallation.Version))
                {
                    AktuellerStatus = AktuellerStatus.Installiert,
                    GeplanterStatus = GeplanterStatus.Deinstallieren,
                };
                Engine.PackagesZurDeinstallation.Add(package);
            }

            // Entferne die bereits in den Features / Required Bereichen aufgelisteten Pakete aus der Liste
            foreach (var feature in featuredPackages)
            {
                // Removes top-level copies of packages that also hang under a parent as a feature,
                // so each appears only once.
                Engine.PackagesZurDeinstallation.RemoveAll(x => x.Id == feature.Id);
            }
            foreach (var required in requiredPackages)
            {
                // Does the same for packages attached as requires.
                Engine.PackagesZurDeinstallation.RemoveAll(x => x.Id == required.Id);
            }
            // Entferne alle Pakete, denen der Typ fehlt
            Engine.PackagesZurDeinstallation.RemoveAll(x => string.IsNullOrEmpty(x.Art));

            foreach (var emergedPackage in Engine.PackagesZurDeinstallation)
            {
                // Source and target are the same list. Each top-level package therefore matches
                // itself and is planned for uninstall. Nested packages match only if the same Id
                // is still present at the top level.
                SetzeStatusAusPackagesDeep(emergedPackage, Engine.PackagesZurDeinstallation);
            }

            var komponenteViewModelList = new List<KomponentenListenEintragViewModel>();
            // Geister-Packages rauskicken
            var istIntern = AktuelleInstallation?.IstIntern ?? false;
            // The intern filtering here works the same way as in
            // RemoveInternDeinstallationPackages, applied to the MSI list.
            Engine.PackagesZurDeinstallation = Engine.PackagesZurDeinstallation.Where(package => {
                if (package == null)
                {
                    return false;
                }
                if (istIntern && Engine.PackagesZurDeinstallation.Any(x => x != null
                                                                           && x.Id?.StartsWith(package.Id) == true
                                                                           && x.Id?.ToLower()?.EndsWith("intern") == true
                                                                           && !ReferenceEquals(x, package)))
                {
                    return false;
                }
                if (!istIntern && package.Id?.ToLower()?.EndsWith("intern") == true)
                {
                    return false;
                }

                return true;
            }).ToList();
            // This path uses ErstelleKomponentenEintrag, the install-style builder, and skips only
            // standalone packages, not blocked ones.
            foreach (var package in Engine.PackagesZurDeinstallation.OrderBy(x => Math.Abs(x.Position)))
            {
                if (package.IstEigenstaendigeInstallation)
                {
                    continue;
                }
                komponenteViewModelList.AddRange(ErstelleKomponentenEintrag(package));
            }
            foreach (var komponenteViewModel in komponenteViewModelList)
            {
                komponenteViewModel.AlleKomponentenListenEintraege = komponenteViewModelList;
            }
        }

        /// <summary>
        /// Erzeugt die Komponenten für die Deinstallation eines Paketes
        /// </summary>
        /// <param name="paket">Das zu verwendende Paket</param>
        /// <returns>Eine Liste der auszugebenden Komponenten</returns>
        private List<KomponentenListenEintragViewModel> ErstelleKomponentenEintragFuerDeinstallation(Package paket)
        {
            var komponenteViewModelList = new List<KomponentenListenEintragViewModel>();
            var icons = Engine.Icons;
            var launchAction = Engine.LaunchAction;
            // For a standalone suite, each non-Exe package gets one flat entry without features.
            if (AktuelleInstallation != null && AktuelleInstallation.InstallierteEigenstaendigeSuite)
            {
                // Nur erzeugen Requireds, die ggf. angezeigt oder zur Deinstallation für die Suite oder Installation benötigt werden
                if (paket.Type != PaketTyp.Exe)
                {
                    var produktEintrag = new KomponentenListenEintragViewModel(icons, paket, launchAction);
                    KomponentenListenEintraege.Add(produktEintrag);
                    komponenteViewModelList.Add(produktEintrag);
                }
            }
            else
            {
                var features = new List<KomponentenListenEintragViewModel>();
                var istUpdate = AktuelleInstallation?.IstSuiteZuEinerAltenInstallation ?? false;

                // Only installed features are shown. Those with their own instance, blocked ones
                // and standalone ones are left out.
                if (paket.Features.Any())
                {
                    foreach (var feature in paket.Features)
                    {
                        if (feature.AktuellerStatus == AktuellerStatus.NichtInstalliert)
                        {
                            continue;
                        }
                        if (feature.EigeneProduktInstanz != null)
                        {
                            continue;
                        }
                        //Packages, die keine eigene Produktinstanz haben und eigenständig sein sollen, nicht als Featureinfos uebergeben
                        if (feature.DarfNichtInstalliertWerden)
                        {
                            continue;
                        }
                        if (feature.IstEigenstaendigeInstallation)
                        {
                            continue;
                        }
                        //Die KomponentenListenEintraege müssen zweigleisig angelegt werden bzw. auch als direkte Liste vorliegen
                        //Die ausgewählten Items werden jeden im Containeritem sein, aber um die Whitelist planen zu können, 
                        //müssen unter Umständen die Container ignoriert werden
                        var featureEintrag = new KomponentenListenEintragViewModel(icons, feature, launchAction, null, istUpdate);
                        features.Add(featureEintrag);
                        komponenteViewModelList.Add(featureEintrag);

                    }
                }
                //Als nächstes überprüfen wir, ob es das "Produkt"-Package ist, welches keine eigene Produktinstanz besitzt
                if (paket.IstWaehlbaresProdukt || paket.EigeneProduktInstanz != null)
                {
                    if (paket.AktuellerStatus == AktuellerStatus.Installiert)
                    {
                        paket.GeplanterStatus = GeplanterStatus.Deinstallieren;
                        var produktEintrag = new KomponentenListenEintragViewModel(icons, paket, launchAction, null, istUpdate: istUpdate)
                        {
                            Features = features,
                        };
                        KomponentenListenEintraege.Add(produktEintrag);
                        komponenteViewModelList.Add(produktEintrag);
                        return komponenteViewModelList;
                    }
                }
                // If no product entry was made, the features are listed flat on their own.
                if (features.Any())
                {
                    foreach (var feature in features)
                    {
                        KomponentenListenEintraege.Add(feature);
                        komponenteViewModelList.Add(feature);
                    }
                }
            }
            return komponenteViewModelList;
        }

        #endregion

        /// <summary>
        /// Builds the install list, or hands over to the uninstall builder. The packages argument
        /// is used only in the install path.
        /// </summary>
        private void ErstelleKomponentenListe(List<Package> packages)
        {
            //Jede Komponente ist ein KomponentenListenEintrag in der gleichnamigen Auswahlliste.
            var eintragsListe = new List<KomponentenListenEintragViewModel>();
            if (Engine.LaunchAction == LaunchAction.Uninstall)
            {
                ErstelleKomponentenListeFuerDeinstallation();
                return;
            }

            // Start parameter hiding runs on all engine packages before any entry is built, so
            // hidden packages are skipped below.
            Engine.Packages.ForEach(Ausblenden);

            //Wird aus der Packages.xml gelesen. Wird verwendet, um festzustellen, welche
            //Komponenten in der Auswahlliste angezeigt werden sollen und in welcher Reihenfolge.
            foreach (var package in packages.Where(x => x.Type != PaketTyp.Dummy).OrderBy(x => Math.Abs(x.Position)))
            {
                if (package.DarfNichtInstalliertWerden)
                {
                    continue;
                }
                eintragsListe.AddRange(ErstelleKomponentenEintrag(package));
            }

            foreach (var komponenteViewModel in eintragsListe)
            {
                komponenteViewModel.AlleKomponentenListenEintraege = eintragsListe;
            }

            //Zeige mehr Informationen bei Updates bzw. wenn Pakete nicht in der aktuellen Installation vorhanden sind
            ErstelleNeuinstallationsKomponenten(packages);
            // Fallback when no entry reached the list box: zip packages and selectable products
            // that are not blocked are added directly, without features or sibling links.
            if (KomponentenListenEintraege.Count == 0 && packages.Count > 0)
            {
                //Faktisch hat es auch vorher schon keine Produkte gegeben, aber die zu installierenden Packages (mit Inhalt aus Package-Verzeichnis) mussten angezeigt werden.
                //Wir können beim Aktualisieren oben nicht prüfen, ob ein Produkt in der aktuellen Installation hinzu kommt, weil die Exe-Produkte auch neu eingetragen wurden.

                packages.ForEach(p =>
                {
                    if (p.DarfNichtInstalliertWerden)
                    {
                        return;
                    }
                    if (p.Type == PaketTyp.Zip || p.IstWaehlbaresProdukt)
                    {
                        KomponentenListenEintraege.Add(new KomponentenListenEintragViewModel(Engine.Icons, p, Engine.LaunchAction));
                    }
                });
            }
        }

        /// <summary>
        /// On new installs, each Dummy package becomes a "not included" placeholder at its absolute
        /// position. Placeholders are processed in ascending order, so earlier inserts shift later
        /// ones. With 3 entries, a position of 5 is appended at the end, while a position of 1 is
        /// inserted at index 1.
        /// </summary>
        private void ErstelleNeuinstallationsKomponenten(List<Package> packages)
        {
            if (IstNeuinstallation)
            {
                //Alle Pakete die es nicht gibt:
                //Die Pakete müssen der Reihenfolge nach in den Listenbaum eingefügt werden. Unbedingt mit Math.abs()!
                var missingPackages = packages.Where(x => x.Type == PaketTyp.Dummy).OrderBy(x => Math.Abs(x.Position)).ToList();

                // Sortieren der Fehlenden Komponenten basierend auf der Position
                foreach (var missingPackage in missingPackages)
                {
                    var fehlendeKomponente = new KomponenteNichtEnthaltenViewModel(Engine.Icons, missingPackage);
                    // Wenn die aus XML kommende Position der Komponente nicht mehr in der ListBox Passt, die Komponente
                    // am Ende der ListBox hinzufügen.
                    var position = Math.Abs(missingPackage.Position);
                    if (position >= KomponentenListenEintraege.Count)
                    {
                        KomponentenListenEintraege.Add(fehlendeKomponente);
                    }
                    else
                    {
                        KomponentenListenEintraege.Insert(position, fehlendeKomponente);
                    }
                }
            }
        }

        /// <summary>
        /// Install-path entries. A standalone suite gets flat entries for non-Exe packages.
        /// Otherwise every non-blocked feature gets an entry, whether installed or not. A
        /// selectable product gets an entry that owns them. On new installs, every entry created is
        /// planned for installation.
        /// </summary>
        private List<KomponentenListenEintragViewModel> ErstelleKomponentenEintrag(Package paket)
        {
            var komponenteViewModelList = new List<KomponentenListenEintragViewModel>();
            var icons = Engine.Icons;
            var launchAction = Engine.LaunchAction;
            if (AktuelleInstallation != null && AktuelleInstallation.InstallierteEigenstaendigeSuite)
            {
                // Nur erzeugen Requireds, die ggf. angezeigt oder zur Deinstallation für die Suite oder Installation benötigt werden
                if (paket.Type != PaketTyp.Exe)
                {
                    if (IstNeuinstallation)
                    {
                        paket.GeplanterStatus = GeplanterStatus.Installieren;
                    }
                    var produktEintrag = new KomponentenListenEintragViewModel(icons, paket, launchAction);
                    KomponentenListenEintraege.Add(produktEintrag);
                    komponenteViewModelList.Add(produktEintrag);
                }
            }
            else
            {
                var features = new List<KomponentenListenEintragViewModel>();
                var istUpdate = AktuelleInstallation?.IstSuiteZuEinerAltenInstallation ?? false;
                //Wenn das Package Features hat, dann werden diese stets angezeigt. Egal ob in Installation vorhanden oder nicht.

                // Kinder
                if (paket.Features.Any())
                {
                    foreach (var feature in paket.Features)
                    {
                        if (feature.DarfNichtInstalliertWerden)
                        {
                            continue;
                        }
                        if (IstNeuinstallation)
                        {
                            feature.GeplanterStatus = GeplanterStatus.Installieren;
                        }

                        //Die KomponentenListenEintraege müssen zweigleisig angelegt werden bzw. auch als direkte Liste vorliegen
                        //Die ausgewählten Items werden jeden im Containeritem sein, aber um die Whitelist planen zu können, 
                        //müssen unter Umständen die Container ignoriert werden
                        var featureEintrag = new KomponentenListenEintragViewModel(icons, feature, launchAction, null, istUpdate);
                        features.Add(featureEintrag);
                        komponenteViewModelList.Add(featureEintrag);
                    }
                }
                //Als nächstes überprüfen wir, ob es das "Produkt"-Package ist, welches keine eigene Produktinstanz besitzt
                if (paket.IstWaehlbaresProdukt)
                {
                    if (IstNeuinstallation)
                    {
                        paket.GeplanterStatus = GeplanterStatus.Installieren;
                    }

                    // Only the product entry gets the engine's language change flag.
                    var produktEintrag = new KomponentenListenEintragViewModel(icons, paket, launchAction, null, istUpdate, Engine.IstSprachwechsel)
                    {
                        Features = features,
                    };
                    KomponentenListenEintraege.Add(produktEintrag);
                    komponenteViewModelList.Add(produktEintrag);
                }
            }
            // Runs after the entries are created. A 64-bit-only package on a 32-bit OS keeps its
            // entry but is set to not installed with nothing planned.
            if (paket.Nur64Bit && !Environment.Is64BitOperatingSystem)
            {
                paket.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                paket.GeplanterStatus = GeplanterStatus.Nichts;
            }
            return komponenteViewModelList;
        }

        /// <summary>
        /// Returns false if any package to be installed requires a .NET Framework version not in
        /// the engine's supported list, showing one dialog per such package. Uninstall always
        /// passes.
        /// </summary>
        public bool CheckNetFrameworkRequirements()
        {
            if (Engine.LaunchAction == LaunchAction.Uninstall)
            {
                return true;
            }
            var frameworkResult = true;
            foreach (var package in PackageHelper.ZuInstallieren(Engine.Packages, false))
            {
                if (string.IsNullOrWhiteSpace(package.ErforderlicheNetFrameworkVersion))
                {
                    continue;
                }
                if (Engine.SupportedDotNetFrameworkVersionen.Contains(package.ErforderlicheNetFrameworkVersion))
                {
                    continue;
                }

                frameworkResult = false;
                var requiredVersion = package.ErforderlicheNetFrameworkVersion;
                if (string.IsNullOrWhiteSpace(requiredVersion))
                {
                    continue;
                }
                var messageText = string.Format(UebersetzungsHelper.Uebersetzung("NetFrameworkBenoetigtDialogText"), UebersetzungsHelper.Uebersetzung(package.Id), requiredVersion);
                var messageTitle = UebersetzungsHelper.Uebersetzung("NetFrameworkBenoetigtDialogTitel");
                Engine.Methoden.ShowDialog(messageText,
                    messageTitle,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Hand);
            }

            return frameworkResult;
        }

        /// <summary>
        /// Enables "next" when any product entry or one of its features is selected. A downgrade
        /// blocks this outside uninstall, unless the first package with database settings is
        /// planned for installation.
        /// </summary>
        public void CheckNaechsterDialogKannGeoeffnetWerden()
        {
            //Der Klick auf "Weiter" im Produktauswahl-Dialog ist nur erlaubt, wenn Requireds markiert bzw. Optionals ausgewählt sind.

            var paketOderFeatureAusgewaehlt = false;

            // The exact type check leaves out placeholders and any subclass of the entry view
            // model.
            foreach (var item in KomponentenListenEintraege.Where(k => k.GetType() == typeof(KomponentenListenEintragViewModel)).Cast<KomponentenListenEintragViewModel>())
            {
                if (item.IstAusgewaehlt)
                {
                    paketOderFeatureAusgewaehlt = true;
                    break;
                }
                if (item.Features.Any(features => features.IstAusgewaehlt))
                {
                    paketOderFeatureAusgewaehlt = true;
                }
            }
            var forcedSelectionErlaubt = false;
            // Only the first engine package with database settings is looked at.
            var package = Engine.Packages.FirstOrDefault(p => p.DatenbankEinstellungen != null);
            if (package != null)
            {
                forcedSelectionErlaubt = package.GeplanterStatus == GeplanterStatus.Installieren;
            }

            if (Engine.LaunchAction == LaunchAction.Uninstall)
            {
                NaechsterDialogKannGeoeffnetWerden = paketOderFeatureAusgewaehlt;
            }
            else
            {
                // && binds tighter than ||, so this reads as (selected and no downgrade) or
                // forced. For example, nothing selected but the database package planned for
                // install still enables "next". The downgrade check covers top-level engine
                // packages only.
                NaechsterDialogKannGeoeffnetWerden = paketOderFeatureAusgewaehlt && Engine.Packages.All(x => x.Operation != GeplanteOperation.Downgrade) || forcedSelectionErlaubt;
            }
            SetPropertyChanged(nameof(NaechsterDialogKannGeoeffnetWerden));
        }

        /// <summary>
        /// Replaces the installation options with values from the ini file, falling back to setup
        /// defaults. It then applies the product selections and changeable directory variables from
        /// the same file.
        /// </summary>
        private void UebernehmeIniEinstellungen(Engine engine)
        {
            // Installationspfad
            var programmDateienPfad = engine.Methoden.FileSystem.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // The default path is Program Files combined with the configured install folder. The
            // last argument is passed through to IniDateiHelper.HoleIniWert as it stands.
            var iniInstallationsPfad = new ComparablePath(IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "Allgemein", "Installationspfad", programmDateienPfad?.Combine(engine.Setupinformationen.Installationsordner)?.NormalizedPath, "[InstallationsPfad]"));
            var iniAppDataPfad = Engine.Methoden.GetAppDataPath(iniInstallationsPfad);
            // An existing installation at the same path keeps its instance number and suite flags.
            // Otherwise the next free number is used.
            var vorhandeneInstanz = engine.VorhandeneInstallationen.FirstOrDefault(i => !ComparablePath.IsNullOrEmpty(i.Installationspfad) && i.Installationspfad.IsEqual(iniInstallationsPfad));
            // Ini-driven runs lock the product combo box.
            AnpassenErlaubt = false;

            // The default is true, so without that ini key the installation is a workstation
            // install, not a server one.
            var arbeitsplatz = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "Allgemein", "ArbeitsplatzInstallation", true);
            Engine.Installationsoptionen = new Installationsoptionen
            {
                GewaehlteInstallation = null,
                IstNeuinstallation = true,
                Installationspfad = iniInstallationsPfad,
                AppDataPfad = iniAppDataPfad,
                SollDesktopSymboleErstellen = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "Allgemein", "DesktopIcons", true),
                SollStartMenueEintragErstellen = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "Allgemein", "StartMenuIcons", true),
                SollComServerRegistrieren = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "Allgemein", "ComServerRegistrierung", true),
                ServerInstallation = !arbeitsplatz,
                IstServerEinzelplatzInstallation = !arbeitsplatz,
                IstArbeitsplatzInstallation = arbeitsplatz,

                Installationsinstanznummer = vorhandeneInstanz?.Instanznummer ?? VorhandeneInstallationenHelper.FreieInstanznummer(Engine.VorhandeneInstallationen).ToString(),
                InstanzloseSuite = vorhandeneInstanz?.InstallierteEigenstaendigeSuite ?? false,
                IstSuiteZuEinerAltenInstallation = vorhandeneInstanz?.IstSuiteZuEinerAltenInstallation ?? false,
                IniDatenVerzeichnis = new ComparablePath(arbeitsplatz ? IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "Allgemein", "Datenverzeichnis", iniAppDataPfad?.NormalizedPath) : string.Empty),

                SqlInstanzname = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "SqlServer", "SqlInstanzname", Engine.Setupinformationen.DatenbankEinstellungen?.StandardInstanzname, "[SqlInstanzname]"),
                SqlPasswort = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "SqlServer", "SqlPasswort", Engine.Setupinformationen.DatenbankEinstellungen?.StandardPasswort, "[SqlPasswort]"),
                SqlBenutzerName = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "SqlServer", "SqlBenutzerName", Engine.Setupinformationen.DatenbankEinstellungen?.StandardBenutzername, "[SqlBenutzerName]"),
                SqlLogin = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "SqlServer", "Login", "0", "[Login]"),
                SqlEinbenutzermodus = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "SqlServer", "Einbenutzermodus", "1", "[Einbenutzermodus]"),
            };

            // Only full entry view models are passed, so placeholders are never touched.
            SetzeKomponentenEinstellungenAusIniDatei(engine, KomponentenListenEintraege.OfType<KomponentenListenEintragViewModel>().ToList());

            // Keeps packages to be installed that have at least one directory variable changeable
            // in setup.
            var allPackages = PackageHelper.ZuInstallieren(Engine.Packages, false)
                                       .Where(x => x.Variablen != null && x.Variablen.Any(y => y.IstVerzeichnis && y.AenderbarInSetup))
                                       .ToList();
            allPackages.ForEach(package =>
            {
                var v = package.Variablen.FirstOrDefault(x => x.IstVerzeichnis && x.AenderbarInSetup);
                if (v != null)
                {
                    // The first such variable takes both its value and its resolved value from the
                    // ini key "<Art>Pfad" under Allgemein, defaulting to Program Files. It is then
                    // added to the setup variable list.
                    v.ErmittelterWert = v.Wert = IniDateiHelper.HoleIniWert(engine.IniDateiEinstellungen, "Allgemein", $"{package.Art}Pfad", programmDateienPfad?.NormalizedPath, $"[{package.Art}Pfad]");
                    Engine.SetupVariablenListe().Add(v);
                }
            });

        }

        /// <summary>
        /// Setzt die Komponenteneinstellungen anhand der ini Datei
        /// </summary>
        /// <param name="engine">Engine</param>
        /// <param name="eintragListe">Einträge</param>
        private void SetzeKomponentenEinstellungenAusIniDatei(Engine engine, List<KomponentenListenEintragViewModel> eintragListe)
        {
            // Applies ini selections to entries and recurses into features. A null entry ends
            // processing of the remaining entries in that list.
            foreach (var eintrag in eintragListe)
            {
                var iniDateiEinstellungen = engine.IniDateiEinstellungen;
                if (eintrag == null)
                {
                    return;
                }
                var package = eintrag.InstallationsPaket;
                // Packages with database settings are planned for nothing here, whatever the ini
                // says.
                if (package.DatenbankEinstellungen != null)
                {
                    package.GeplanterStatus = GeplanterStatus.Nichts;
                }
                else if (IniDateiHelper.IstProduktVorhanden(iniDateiEinstellungen, package.Art))
                {
                    // A selection is written only when the entry can be changed.
                    if (eintrag.IstAenderbar)
                    {
                        eintrag.IstAusgewaehlt = IniDateiHelper.HoleProduktAuswahl(iniDateiEinstellungen, package.Art);
                    }
                    if (eintrag.Features.Any())
                    {
                        SetzeKomponentenEinstellungenAusIniDatei(engine, eintrag.Features);
                    }
                }
            }
        }
        /// <summary>
        /// Hides a package and, recursively, its features when the start parameters contain "/"
        /// plus its AusblendenBeiStartparameter, compared case-insensitively. For example, a value
        /// "NoDb" is matched by "/nodb". The package is then blocked, not installed, and nothing is
        /// planned for it.
        /// </summary>
        private void Ausblenden(Package paket)
        {
            if (!string.IsNullOrWhiteSpace(paket.AusblendenBeiStartparameter))
            {
                if (Engine.ZusaetzlicheStartparameter.Contains($"/{paket.AusblendenBeiStartparameter}", StringComparer.InvariantCultureIgnoreCase))
                {
                    Engine.Methoden.Logging.Log($"Startparameter \"/{paket.AusblendenBeiStartparameter}\" gefunden. Blende Paket \"{paket.Id}\" aus.");
                    paket.DarfNichtInstalliertWerden = true;
                    paket.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                    paket.GeplanterStatus = GeplanterStatus.Nichts;
                    paket.Operation = GeplanteOperation.Nichts;
                }
            }
            paket.Features?.ForEach(Ausblenden);
        }
    }
}
