/*
 * Builds the data for the setup's closing page: a list of installed components, a title naming the
 * uninstalled products, and two visibility flags for uninstall messages. The constructor takes the
 * selectable products and features due for installation, sorted by absolute Position. It passes
 * each to FuegePackageZurKomponentenListeHinzu, which recurses into required packages and planned
 * features. Exe packages and failed installs get a status entry, with database instance and
 * password text where a database was set up; other packages get a launch entry when they have a
 * startable file and an icon. The title and flags are recomputed from the engine's uninstall list
 * on every read, and the title is re-raised when the UI culture changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using IxveNor.Setup.Ui.Controls.Models;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.ViewModels
{
    public class AbschlussViewModel : ViewModelBase
    {
        public AbschlussViewModel(Engine engine,
                                  bool manuellAbgebrochen,
                                  bool automatischAbgebrochen) : base(engine)
        {
            InstallationManuellAbgebrochen = manuellAbgebrochen;
            InstallationAutomatischAbgebrochen = automatischAbgebrochen;

            KomponentenListe = new List<ISlListBoxItemViewModel>();

            // Sorting by Math.Abs mixes negative positions in with positive ones, so positions -3,
            // 1 and 5 are handled in the order 1, -3, 5.
            foreach (var package in PackageHelper.ZuInstallieren(Engine.Packages)
                                                 .Where(x => x.IstWaehlbaresProdukt || x.IstFeature)
                                                 .OrderBy(p => Math.Abs(p.Position)))
            {
                FuegePackageZurKomponentenListeHinzu(package);
            }

            if (KomponentenListe.Any())
            {
                // Only the final entry is flagged, and only on a non-empty list, because Last
                // throws on an empty one.
                KomponentenListe.Last().IstLetztesElement = true;
            }

            // The title depends on translated texts, so a culture change must make bindings read
            // it again.
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
                                                           {
                                                               if (args.PropertyName == "Culture")
                                                               {
                                                                   SetPropertyChanged(nameof(DeinstallationsTitel));
                                                               }
                                                           };
        }


        public List<ISlListBoxItemViewModel> KomponentenListe { get; set; }

        /// <summary>
        /// Visible as soon as any package being uninstalled carries database settings; otherwise
        /// collapsed.
        /// </summary>
        public Visibility ZeigeDeinstallationFertigSqlMessage
        {
            get
            {
                return PackageHelper.ZuDeinstallieren(Engine.PackagesZurDeinstallation)
                                    .Any(x => x.DatenbankEinstellungen != null)
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The Art value is compared exactly, so only the text "Mobil" in that casing shows the URL
        /// rewrite message.
        /// </summary>
        public Visibility ZeigeDeinstallationFertigUrlRewriteMessage
        {
            get
            {
                return PackageHelper.ZuDeinstallieren(Engine.PackagesZurDeinstallation)
                                    .Any(x => x.Art == "Mobil")
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Computed on every read. With several packages, the names of all but the last are
        /// gathered in uninstall order, then names starting with "key:" in any casing and
        /// duplicates are dropped. The result fills the first slot of the plural text and a name
        /// for the second slot is chosen below.
        /// </summary>
        public string DeinstallationsTitel
        {
            get
            {
                var packages = PackageHelper.ZuDeinstallieren(Engine.PackagesZurDeinstallation);

                // A single package uses the singular text; when that translation is null, the bare
                // "{0}" shows just the name.
                if (packages.Count == 1)
                {
                    var first = packages.First();
                    return string.Format(UebersetzungsHelper.Uebersetzung("FertigDeinstallationUntertitelSingular") ?? "{0}",
                                         UebersetzungsHelper.HoleAnzeigename(first.Id));
                }

                var last = packages.LastOrDefault();

                // An empty uninstall list gives an empty title.
                if (last == null)
                {
                    return string.Empty;
                }

                var deinstallationsTitelPluralAnzeigetext = UebersetzungsHelper.Uebersetzung("FertigDeinstallationUntertitelPlural");
                var produktnamenInReihenfolgeDerDeinstallation = packages.Take(packages.Count - 1)
                                                                         .Select(p => UebersetzungsHelper.HoleAnzeigename(p.Id))
                                                                         .ToList();

                produktnamenInReihenfolgeDerDeinstallation.RemoveAll(x => x.ToLower()?.StartsWith("key:") ?? false);
                produktnamenInReihenfolgeDerDeinstallation = produktnamenInReihenfolgeDerDeinstallation.Distinct().ToList();

                var produktname = UebersetzungsHelper.HoleAnzeigename(last.Id);

                // The last package's own name is usable, so it normally fills the second slot.
                if (!string.IsNullOrEmpty(produktname) && !(produktname.ToLower()?.StartsWith("key:") ?? false))
                {
                    // No other package has a usable name, or every other one showed the same name
                    // as the last one, so the singular text is used.
                    if (produktnamenInReihenfolgeDerDeinstallation.Count == 0 || produktnamenInReihenfolgeDerDeinstallation.Contains(produktname) && produktnamenInReihenfolgeDerDeinstallation.Count == 1)
                    {
                        return string.Format(UebersetzungsHelper.Uebersetzung("FertigDeinstallationUntertitelSingular") ?? "{0}",
                                             produktname);
                    }

                    // The last name also appears among the others next to at least one more name.
                    // The final gathered name moves into the second slot so it is not shown twice.
                    // Example: others "A", "B" and last "B" give first slot "A" and second slot
                    // "B".
                    if (produktnamenInReihenfolgeDerDeinstallation.Contains(produktname))
                    {
                        var letzterName = produktnamenInReihenfolgeDerDeinstallation.Last();
                        produktnamenInReihenfolgeDerDeinstallation?.Remove(letzterName);

                        return string.Format(deinstallationsTitelPluralAnzeigetext ?? "{0}",
                                             produktnamenInReihenfolgeDerDeinstallation.Aggregate((c, n) => c + ", " + n),
                                             letzterName);
                    }

                    // The last name is new: the others are joined with ", " in front of it, so
                    // "A", "B" and last "C" give "A, B" and "C".
                    return string.Format(deinstallationsTitelPluralAnzeigetext ?? "{0}",
                                         string.Join(", ", produktnamenInReihenfolgeDerDeinstallation.Distinct()),
                                         UebersetzungsHelper.HoleAnzeigename(last.Id));
                }

                // The last package has no usable name, so the final gathered name takes the second
                // slot instead.
                var letzter = produktnamenInReihenfolgeDerDeinstallation.LastOrDefault();

                produktnamenInReihenfolgeDerDeinstallation?.Remove(letzter);

                // One usable name gets the singular text; with none the title is empty.
                if (produktnamenInReihenfolgeDerDeinstallation.Count == 0)
                {
                    return letzter == null ? string.Empty : string.Format(UebersetzungsHelper.Uebersetzung("FertigDeinstallationUntertitelSingular") ?? "{0}", letzter);
                }

                return string.Format(deinstallationsTitelPluralAnzeigetext ?? "{0}",
                                     string.Join(", ", produktnamenInReihenfolgeDerDeinstallation),
                                     letzter);
            }
        }


        /// <summary>
        /// Opens the log in Notepad only when the file exists; otherwise nothing happens.
        /// </summary>
        public void OeffneInstallationsprotokoll()
        {
            var logFilePfad = Engine.Methoden.Logging.LogFilePfad;

            if (logFilePfad?.Exists() == true)
            {
                Process.Start("notepad.exe", logFilePfad?.NormalizedPath);
            }
        }

        /// <summary>
        /// The alternative name and icon come only from the recursive call for required packages. A
        /// requirement's launch entry therefore shows the id and icon of the package that requires
        /// it. Status entries ignore both.
        /// </summary>
        private void FuegePackageZurKomponentenListeHinzu(Package package,
                                                          string alternativName = null,
                                                          ComparablePath alternativesIcon = null)
        {
            if (package == null)
            {
                return;
            }

            // Exe packages and packages whose run failed get a status entry; packages that never
            // ran are skipped in both branches.
            if (package.Type == PaketTyp.Exe || !package.InstallationErfolgreich || !package.InstallationDurchgefuehrt)
            {
                if (!package.InstallationDurchgefuehrt)
                {
                    return;
                }

                var komponenteViewModel = new ProgrammInstalliertStatusListenEintragViewModel(Engine.Icons,
                                                                                             package.Id,
                                                                                             package.SetupIcon)
                                          {
                                              FehlerBeiderInstallation = !package.InstallationErfolgreich
                                          };

                // The database line appears only for a successful package whose database was not
                // already installed. A password changed by the user is masked, otherwise the
                // default password is shown as is.
                if (package.DatenbankEinstellungen != null && package.InstallationErfolgreich && !package.DatenbankEinstellungen.IstBereitsInstalliert)
                {
                    if (!string.IsNullOrEmpty(Engine.Setupinformationen.DatenbankEinstellungen.GeaendertesSqlPasswortVomNutzer))
                    {
                        komponenteViewModel.ExtraInfoText = "Instanz: " + package.DatenbankEinstellungen.StandardInstanzname + ", Passwort: *****";
                    }
                    else
                    {
                        var standardPasswort = Engine.Setupinformationen.DatenbankEinstellungen.StandardPasswort;
                        komponenteViewModel.ExtraInfoText = "Instanz: " + package.DatenbankEinstellungen.StandardInstanzname + ", Passwort: " + standardPasswort;
                    }
                }

                // Entries are deduplicated by KomponentenName against status entries only; launch
                // entries give null after the cast and never block.
                if (KomponentenListe.All(x => (x as ProgrammInstalliertStatusListenEintragViewModel)?.KomponentenName != komponenteViewModel.KomponentenName))
                {
                    KomponentenListe.Add(komponenteViewModel);
                }
            }
            else
            {
                if (!package.InstallationDurchgefuehrt)
                {
                    return;
                }

                // Requirements are added before the package's own entry, so they appear above it.
                // Only those without an external product, or with a visible one, are added.
                if (package.Requires != null)
                {
                    foreach (var requires in package.Requires)
                    {
                        if (requires.ExternesProdukt == null || requires.ExternesProdukt.SichtbaresPackage)
                        {
                            FuegePackageZurKomponentenListeHinzu(requires,
                                                                 package.Id,
                                                                 package.SetupIcon);
                        }
                    }
                }

                // Only the first file marked as startable from the UI is used.
                var datei = package.Dateien?.FirstOrDefault(x => x.IstAusUiStartbar);

                if (datei != null)
                {
                    var fileName = !string.IsNullOrEmpty(datei.Name) ? datei.Name : datei.QuellPfad?.GetFileName()?.NormalizedPath;
                    // A ZielPfad without extension is treated as a folder and the file name is
                    // appended. Otherwise the file name replaces ZielPfad's last part, so target
                    // "Prog\old.exe" with name "tool.exe" gives "Prog\tool.exe".
                    var exePfad = string.IsNullOrEmpty(datei.ZielPfad?.GetExtension(true))
                                      ? datei.ZielPfad?.Combine(Path.GetFileName(fileName))
                                      : datei.ZielPfad?.GetDirectoryName()?.Combine(Path.GetFileName(fileName));

                    var iconPath = alternativesIcon ?? package.SetupIcon;

                    // Returning here also skips the feature loop below, so the package's features
                    // get no entries.
                    if (ComparablePath.IsNullOrEmpty(iconPath))
                    {
                        return;
                    }

                    // The start button is hidden for a workstation installation, and variables in
                    // the exe path are resolved before it is stored.
                    var komponenteViewModel = new ProgrammStartenListenEintragViewModel(Engine.Icons,
                                                                                        alternativName ?? package.Id,
                                                                                        iconPath,
                                                                                        Engine.Methoden.Logging.Exception)
                                              {
                                                  ExePfad = InstallationsHelper.ErmittleVariablenfreienDateipfad(exePfad, package, Engine)?.NormalizedPath,
                                                  StartenButtonVisible = Engine.Installationsoptionen.IstArbeitsplatzInstallation
                                                                             ? Visibility.Collapsed
                                                                             : Visibility.Visible
                                              };

                    if (KomponentenListe.All(x => (x as ProgrammStartenListenEintragViewModel)?.KomponentenName != komponenteViewModel.KomponentenName))
                    {
                        KomponentenListe.Add(komponenteViewModel);
                    }
                }

                if (package.Features != null)
                {
                    // Features planned as Nichts are skipped.
                    foreach (var feature in package.Features.Where(x => x.GeplanterStatus != GeplanterStatus.Nichts))
                    {
                        FuegePackageZurKomponentenListeHinzu(feature);
                    }
                }
            }
        }

        /// <summary>
        /// Folder of the log file, or null when no log path is set.
        /// </summary>
        public string ProtokollPfad => Engine.Methoden.Logging.LogFilePfad?.GetDirectoryName()?.NormalizedPath;
    }
}
