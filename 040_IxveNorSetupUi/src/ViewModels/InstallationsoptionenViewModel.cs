/*
 * Backs the installation options screen. Flags derived from Engine.AktuelleSetupAktion and
 * Engine.Setupinformationen decide which options can be changed or seen, and the class also
 * provides the COM-server registration text and visibility. The constructor records in
 * Installationsoptionen that this screen was visited, and it raises the COM text again whenever
 * the culture changes. The list of installation paths is rebuilt on every read. Its first entry is
 * the main installation path, whose setter also recomputes the AppData path. After that comes one
 * entry per directory-variable name of each package to install that has a directory variable
 * editable in setup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Annotations;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.Installationspfade;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.ViewModels
{
    internal class InstallationsoptionenViewModel : ViewModelBase
    {
        private List<ISlListBoxItemViewModel> installationspfade;
        /// <summary>
        /// Starts as true; the setter raises a notification only when the value actually changes.
        /// </summary>
        private bool dbCheckerDarfStarten = true;

        public InstallationsoptionenViewModel(Engine engine)
            : base(engine)
        {
            engine.Methoden.Logging.Log("Öffne Installationsoptionen");
            // The visited flag is set only when installation options exist.
            if (Engine.Installationsoptionen != null)
            {
                Engine.Installationsoptionen.WarAufInstallationsoptionenBildschirm = true;
            }
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
                                                           {
                                                               if (args.PropertyName == "Culture")
                                                               {
                                                                   SetPropertyChanged("AlsComServerRegistrierungText");
                                                               }
                                                           };
        }

        public bool AnpassenErlaubt
        {
            get
            {
                // Paths may be changed only for a new installation or an update.
                return Engine.AktuelleSetupAktion == SetupAktion.Installieren || Engine.AktuelleSetupAktion == SetupAktion.Aktualisieren;
            }
        }

        public bool OptionenAnpassenErlaubt
        {
            get
            {
                // Other options may also be changed during repair.
                return AnpassenErlaubt || Engine.AktuelleSetupAktion == SetupAktion.Reparieren;
            }
        }

        public bool DbCheckerDarfStarten
        {
            get
            {
                return dbCheckerDarfStarten;
            }
            set
            {
                if (value != dbCheckerDarfStarten)
                {
                    dbCheckerDarfStarten = value;
                    SetPropertyChanged("DbCheckerDarfStarten");
                }
            }
        }

        /// <summary>
        /// Each read rebuilds the list from the current package state, so a value assigned through
        /// the setter is replaced on the next read.
        /// </summary>
        [UsedImplicitly]
        public List<ISlListBoxItemViewModel> Installationspfade
        {
            get
            {
                ErstelleListeDerInstallationspfade();
                return installationspfade;
            }
            set
            {
                installationspfade = value;
            }
        }

        /// <summary>
        /// Ids of COM-capable packages planned for installation. The LINQ query runs again every
        /// time it is enumerated.
        /// </summary>
        public IEnumerable<string> ComServerFaehigeProgrammeNamesListe =>
                Engine.Packages.Where(x => x.GeplanterStatus == GeplanterStatus.Installieren && x.ComServerFaehig)
                .Select(x => x.Id);

        public Visibility SollProgrammAlsComServerRegistrierenSichtbarkeit
        {
            get
            {
                // Uses the same condition as ComServerFaehigeProgrammeNamesListe: the option is
                // collapsed when no such package is planned.
                if (!Engine.Packages.Any(x => x.GeplanterStatus == GeplanterStatus.Installieren && x.ComServerFaehig))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public string AlsComServerRegistrierungText
        {
            get
            {
                var modelle = ComServerFaehigeProgrammeNamesListe;
                if (modelle == null)
                {
                    return string.Empty;
                }

                // Inserts the comma-separated display names into the translated pattern. If the
                // translation is null, "{0}" is used, so the text is just the names, for example
                // "X, Y".
                return string.Format(UebersetzungsHelper.Uebersetzung("AlsComServerRegistrieren") ?? "{0}", string.Join(", ", modelle.Select(x => UebersetzungsHelper.HoleAnzeigename(x))));
            }
        }

        public bool IstServerEinzplatzWaehlbar
        {
            get
            {
                return Engine.Setupinformationen.ServerEinplatzWaehlbar;
            }
        }

        public bool IstEinzelInstallation
        {
            get
            {
                return Engine.Setupinformationen.IstEinzelInstallation;
            }
        }

        public bool IstZusatzOptionenWaehlbar
        {
            get
            {
                return Engine.Setupinformationen.ZusatzOptionenWaehlbar;
            }
        }

        public bool IstDbcheckerStartbar
        {
            get
            {
                return Engine.Setupinformationen.DbcheckerStartbar;
            }
        }

        private void ErstelleListeDerInstallationspfade()
        {
            // Keeps packages to install that have at least one directory variable editable in
            // setup. Once a package qualifies, all of its directory variables are listed below.
            var packagesZuInstallieren = PackageHelper.ZuInstallieren(Engine.Packages).Where(x => x.Variablen != null && x.Variablen.Any(y => y.IstVerzeichnis && y.AenderbarInSetup)).ToList();
            installationspfade = new List<ISlListBoxItemViewModel>
            {
                new InstallationspfadeListenEintragViewModel(Engine.Installationsoptionen.Installationspfad, Engine.Installationsoptionen.IstNeuinstallation,
                        s =>
                        {
                            Engine.Installationsoptionen.Installationspfad = s;
                            Engine.Installationsoptionen.AppDataPfad = Engine.Methoden.GetAppDataPath(Engine.Installationsoptionen.Installationspfad);
                        }, string.Empty)
            };

            foreach (var package in packagesZuInstallieren)
            {
                // Variables are grouped by name, so several variables sharing a name produce one
                // entry.
                var verzeichnisListe = package.Variablen.Where(x => x.IstVerzeichnis).GroupBy(x => x.Name).ToList();

                foreach (var verzeichnis in verzeichnisListe)
                {
                    // A fresh variable list for each directory, extended with the package's own
                    // variables. It is used both to resolve the value and to evaluate the
                    // InstalliertWenn condition.
                    var setupvariabeln = SetupVariablenHelper.SetupVariablenListe(Engine);
                    setupvariabeln.AddRange(package.Variablen ?? new List<XmlVariable>());
                    var value = new ComparablePath(VariablenHelper.ErmittleVariablenWert<string>(verzeichnis.ToList(), setupvariabeln, Engine.Methoden, true));
                    string anzeigename = verzeichnis.FirstOrDefault(x => !string.IsNullOrEmpty(x.Anzeigename))?.Anzeigename;
                    // Directory variables without any display name produce no entry.
                    if (!string.IsNullOrEmpty(anzeigename))
                    {
                        // A package counts as not yet installed only if it has a product instance
                        // whose InstalliertWenn condition fails; a package without an instance
                        // counts as installed.
                        var packageIstNochNichtInstalliert = package.EigeneProduktInstanz != null &&
                                !InstallationsBedingung.BedingungErfuellt(package.EigeneProduktInstanz.InstalliertWenn, setupvariabeln, Engine.Methoden);
                        // An editable entry is made when no value resolved or the package is not
                        // installed. The path falls back from Standardpfad to the main path, and a
                        // resolved value wins for uninstalled packages. Example: not installed
                        // with value C:\X gives C:\X; installed, empty value and empty
                        // Standardpfad gives the main installation path.
                        if (ComparablePath.IsNullOrEmpty(value) || packageIstNochNichtInstalliert)
                        {
                            ComparablePath pfad = new ComparablePath(verzeichnis.First().Standardpfad);
                            pfad = ComparablePath.IsNullOrEmpty(pfad) ? Engine.Installationsoptionen.Installationspfad : pfad;
                            if (packageIstNochNichtInstalliert && !ComparablePath.IsNullOrEmpty(value))
                            {
                                pfad = value;
                            }

                            installationspfade.Add(new InstallationspfadeListenEintragViewModel(pfad, true, s =>
                                                        {
                                                            // The chosen path is written to every variable of
                                                            // this package that has the group's name.
                                                            foreach (var xmlVariable in package.Variablen.Where(x => x.Name == verzeichnis.Key))
                                                            {
                                                                xmlVariable.ErmittelterWert = s;
                                                            }
                                                        }, anzeigename));
                        }
                        else
                        {
                            // An installed package with a resolved value gets a read-only entry
                            // without a callback.
                            installationspfade.Add(new InstallationspfadeListenEintragViewModel(value, false, null, anzeigename));
                        }
                    }
                }
            }
        }
    }
}
