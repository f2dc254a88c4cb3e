/*
 * Runs the install or uninstall phase of the setup UI. Start checks the engine's current setup
 * action and hands the work to a background task. Installing removes the old installation's MSI
 * products, writes setup files, and passes the package lists to InstallationsHelper together with
 * callbacks for archives, exes and result handling; it then deletes stale files and writes
 * registry and setup information. Uninstalling narrows the packages by dependency and by instance,
 * then removes files, registry values and MSI products. The progress counters, protocol entries
 * and the two abort flags are shared with the base class and the callbacks, and each started task
 * ends by raising InstallationFertig.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Win32;
using IxveNor.Setup.Share.Download;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.Models;
using IxveNor.Setup.Ui.Enums;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.InstallationSetup;
using IxveNor.Setup.Ui.Models;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using ExitCodes = IxveNor.Setup.Ui.Enums.ExitCodes;

namespace IxveNor.Setup.Ui.ViewModels
{
    public class InstallationViewModel : InstallationBackgroundViewModel
    {
        /// <summary>
        /// Moves the protocol and log file to Setup\Protokoll under the installation path before
        /// the first log entry is written, so the start header below goes into the moved log.
        /// </summary>
        public InstallationViewModel(FensterViewModel fensterViewModel) : base(fensterViewModel.Engine)
        {
            FensterViewModel = fensterViewModel;
            Engine.SendMessage("SetzeInstallationspfadFuerProtokoll", Engine.Installationsoptionen.Installationspfad.Combine(@"Setup\Protokoll"));
            Engine.Methoden.Logging.VerschiebeLoggingDateiNachOrdner(Engine.Installationsoptionen.Installationspfad?.Combine(@"Setup\Protokoll"));
            // Only the Install and Uninstall launch actions write a header; any other launch
            // action logs nothing here.
            if (Engine?.LaunchAction == Share.Enum.LaunchAction.Install)
            {
                Engine.Methoden.Logging.Log("Starte Installation:");
                Engine.Methoden.Logging.Log("-------------------------");
            }
            if (Engine?.LaunchAction == Share.Enum.LaunchAction.Uninstall)
            {
                Engine.Methoden.Logging.Log("Starte Deinstallation:");
                Engine.Methoden.Logging.Log("-------------------------");
            }
            // Filled by ReaktionAufInstallationsergebnis and read by
            // PruefeObPackageBereitsInstalliertWurde to tell whether a package already installed
            // successfully in this run.
            ErgebnisseDerInstallationen = new List<Installationsergebnis>();
        }

        /// <summary>
        /// The stored dispatcher is used only when a download lacks temp space and the folder
        /// browser dialog has to be shown to pick a new temp path.
        /// </summary>
        public InstallationViewModel(FensterViewModel fensterViewModel, Dispatcher dispatcher) : this(fensterViewModel)
        {
            Dispatcher = dispatcher;
        }

        /// <summary>
        /// Raised once an install, uninstall or abort run finishes. It usually fires on the
        /// thread-pool thread that ran the work, not on the UI thread.
        /// </summary>
        public delegate void InstallationFertigEvent();
        public event InstallationFertigEvent InstallationFertig;

        /// <summary>
        /// While this is true, ReaktionAufInstallationsergebnis spins in an empty loop without
        /// sleeping. The dialog side must set it back to false before the installation can go on.
        /// </summary>
        public bool WarteAufAuswertungDesDialogs { get; set; }
        private FensterViewModel FensterViewModel { get; set; }
        private Dispatcher Dispatcher { get; set; }
        private List<Installationsergebnis> ErgebnisseDerInstallationen { get; set; }

        /// <summary>
        /// Only the preparation runs on the caller's thread. The work itself is queued with
        /// Task.Run and not awaited, so Start returns before installing finishes and completion is
        /// reported only through InstallationFertig.
        /// </summary>
        public void Start()
        {
            try
            {
                // INI content is loaded for every setup action, uninstall included, before the
                // branch is chosen.
                LadeIniInhaltFallsVorhanden();
                if (Engine.AktuelleSetupAktion != Share.Enum.SetupAktion.Deinstallieren)
                {
                    if (Engine.Setupinformationen.DatenbankEinstellungen != null)
                    {
                        // A SQL password changed by the user replaces the stored option only when
                        // it is non-null. The credentials are then encrypted in the engine.
                        Engine.Installationsoptionen.SqlPasswort = Engine.Setupinformationen.DatenbankEinstellungen.GeaendertesSqlPasswortVomNutzer ?? Engine.Installationsoptionen.SqlPasswort;
                        VerschluesselungsHelper.VerschluesseleSqlZugangsdaten(Engine);
                    }

                    // The progress maximum becomes the total archive file count over all packages
                    // to install, dependencies included. For example, packages with 120 and 30
                    // files give 150, and a package without ArchivInfo adds 0.
                    MaximumFortschritt = 0;

                    // Always-install packages are forced to Installieren before the install list
                    // is computed, so they are counted and installed even if the user deselected
                    // them.
                    foreach (Package package in Engine.Packages.Where(x => x.ImmerInstallieren))
                    {
                        package.GeplanterStatus = Share.Enum.GeplanterStatus.Installieren;
                    }

                    List<Package> zuInstallieren = Helper.PackageHelper.ZuInstallieren(Engine.Packages, true);
                    foreach (Package package in zuInstallieren)
                    {
                        MaximumFortschritt += package.ArchivInfo?.Dateien.Count ?? 0;
                    }

                    // Fire and forget: exceptions inside StarteInstallation are handled there, not
                    // by the catch below.
                    Task.Run(async () => { await StarteInstallation(); });
                }
                else if (Engine.AktuelleSetupAktion == Share.Enum.SetupAktion.Deinstallieren)
                {
                    // Runs synchronously up to the point where it starts its own background task.
                    FuehreDeinstallationAus();
                }
            }
            catch (Exception e)
            {
                // Any preparation error counts as an automatic abort. InstallationsAbbruch
                // restores the backup (outside test mode), sets the exit code and raises
                // InstallationFertig.
                Engine.Methoden.Logging.Exception("Fehler beim Ausführen der Start-Aktion: " + e.Message, e);
                InstallationAutomatischAbgebrochen = true;
                InstallationsAbbruch();
            }
        }

        /// <summary>
        /// Builds the set to uninstall. It starts from MSI and Zip packages planned for removal,
        /// then drops standalone packages and any package that a package staying installed still
        /// requires. It then keeps only instance packages for a chosen one-off installation, or
        /// only non-instance packages otherwise, and resets every other package's planned status to
        /// Nichts. Finally it starts the MSI-based or the file-based uninstall. If the chosen
        /// installation has neither MSI infos nor package infos, no task starts and
        /// InstallationFertig is not raised from here.
        /// </summary>
        private void FuehreDeinstallationAus()
        {
            MaximumFortschritt = 0;
            if (FensterViewModel != null)
            {
                // Cancelling is disabled for the whole uninstall, both in the window and in the
                // current step.
                FensterViewModel.AbbrechenMoeglich = false;
                FensterViewModel.AktuellerSetupSchritt.AbbrechenMoeglich = false;
            }
            List<Package> alleZuDeinstallierendePackages = Engine.PackagesZurDeinstallation.ZuDeinstallieren(true).Where(x => x.Type == Share.Enum.PaketTyp.Msi || x.Type == Share.Enum.PaketTyp.Zip).ToList();
            // Installed packages with no planned action stay installed. Any of them that also
            // appear in the uninstall list are taken out of this list on the next line.
            List<Package> nichtZuDeinstallierendePackages = PackageHelper.OhneAktion(Engine.PackagesZurDeinstallation, true).Where(x => x.AktuellerStatus == Share.Enum.AktuellerStatus.Installiert).ToList();
            nichtZuDeinstallierendePackages.RemoveAll(x => alleZuDeinstallierendePackages.Any(y => y.Id == x.Id));
            // Protects dependencies. If package A stays installed and requires B, B is removed
            // from the uninstall list even when the user selected it.
            List<string> vonNichtZuDeinstallierendenPackagesAbhaengigePackages = nichtZuDeinstallierendePackages.AlleRequiredPackages().Select(x => x.Id).ToList();
            alleZuDeinstallierendePackages.RemoveAll(x => vonNichtZuDeinstallierendenPackagesAbhaengigePackages.Contains(x.Id));
            alleZuDeinstallierendePackages.RemoveAll(x => x.IstEigenstaendigeInstallation);
            if (Engine.Installationsoptionen.GewaehlteEinmaligeInstallation != null)
            {
                EinmaligeInstallation installation = Engine.Installationsoptionen.GewaehlteEinmaligeInstallation;
                // For a one-off installation, only packages that have their own product instance
                // are uninstalled; the regular branch below does the opposite.
                alleZuDeinstallierendePackages.RemoveAll(x => x.EigeneProduktInstanz == null);
                // Every package or feature outside the final list is set to Nichts, so
                // PackageHelper.ZuDeinstallieren in StarteDeinstallation skips it later.
                foreach (Package package in Engine.PackagesZurDeinstallation.AllePackagesUndFeatures())
                {
                    if (!alleZuDeinstallierendePackages.Contains(package))
                    {
                        package.GeplanterStatus = Share.Enum.GeplanterStatus.Nichts;
                    }
                }

                if (installation.InstallierteMsiPackagesInfos?.Any() == true)
                {
                    // Registry entries match a package by Typ or by Typ plus "modul". For example,
                    // Typ "abc" matches package Id "abc" or "abcmodul".
                    List<PackageAusRegistry> zuDeinstallierendePackages = installation.InstallierteMsiPackagesInfos.Where(x => alleZuDeinstallierendePackages.Any(y => y.Id == x.Typ || y.Id == x.Typ + "modul")).ToList();
                    List<PackageInfo> zuDeinstallierendeProdukte = installation.InstallierteProdukteInfos.Where(x => alleZuDeinstallierendePackages.Any(y => y.Id == x.Id || y.Id == x.Id + "modul")).ToList();

                    // The uninstall is complete when every installed MSI and product entry is
                    // selected. For example, 2 MSI plus 1 product out of 2 plus 1 installed gives
                    // true, so the instance registry key is removed too.
                    bool kompletteDeinstallation =
                        zuDeinstallierendePackages.Count + zuDeinstallierendeProdukte.Count
                        ==
                        installation.InstallierteMsiPackagesInfos.Count + installation.InstallierteProdukteInfos.Count;

                    // One progress step per MSI entry and per product entry.
                    MaximumFortschritt = zuDeinstallierendePackages.Count + zuDeinstallierendeProdukte.Count;
                    Task.Run(async () => { await StarteDeinstallation(zuDeinstallierendePackages, zuDeinstallierendeProdukte, installation.Instanznummer, kompletteDeinstallation); });
                }
                else if (installation.InstalliertePackagesInfos?.Any() == true)
                {
                    Deinstallation(installation, alleZuDeinstallierendePackages);
                }
            }
            else
            {
                InstallationBasis installation = Engine.Installationsoptionen.GewaehlteInstallation;
                alleZuDeinstallierendePackages.RemoveAll(x => x.EigeneProduktInstanz != null);
                foreach (Package package in Engine.PackagesZurDeinstallation.AllePackagesUndFeatures())
                {
                    if (!alleZuDeinstallierendePackages.Contains(package))
                    {
                        package.GeplanterStatus = Share.Enum.GeplanterStatus.Nichts;
                    }
                }

                if (installation.InstallierteMsiPackagesInfos?.Any() == true)
                {
                    List<PackageAusRegistry> zuDeinstallierendeMsiPackages = installation.InstallierteMsiPackagesInfos.Where(x => alleZuDeinstallierendePackages.Any(y => y.Id == x.Typ || y.Id == x.Typ + "modul")).ToList();
                    // All product infos are taken unfiltered here, so both counts on the product
                    // side are equal and completeness depends only on whether every MSI entry
                    // matched.
                    List<PackageInfo> zuDeinstallierendeProdukte = installation.InstallierteProdukteInfos.ToList();

                    bool kompletteDeinstallation =
                        zuDeinstallierendeMsiPackages.Count + zuDeinstallierendeProdukte.Count
                        ==
                        installation.InstallierteMsiPackagesInfos.Count + installation.InstallierteProdukteInfos.Count;

                    MaximumFortschritt = zuDeinstallierendeMsiPackages.Count + zuDeinstallierendeProdukte.Count;
                    Task.Run(async () => { await StarteDeinstallation(zuDeinstallierendeMsiPackages, zuDeinstallierendeProdukte, installation.Instanznummer, kompletteDeinstallation); });
                }
                else if (installation.InstalliertePackagesInfos?.Any() == true)
                {
                    Deinstallation(installation, alleZuDeinstallierendePackages);
                }
            }
        }

        /// <summary>
        /// File-based uninstall. It prefers the package records from the file database over the
        /// registry-derived ones. Selected records are marked as not installed, missing
        /// installed-file lists are filled from the registry copy, and paths are set for this
        /// installation before StarteDeinstallation runs in the background.
        /// </summary>
        private void Deinstallation(InstallationBasis installation, List<Package> alleZuDeinstallierendePackages)
        {
            List<PackageInfo> zuDeinstallierendePackages = installation.InstalliertePackagesInfos;

            Installationsinformationen installationsSetup = Engine.Methoden.FileDatabase.LoadSetupinformationen(installation.Instanznummer, Engine.Methoden.Logging);
            if (installationsSetup != null)
            {
                zuDeinstallierendePackages = installationsSetup.PackageInformationen;
                foreach (PackageInfo package in zuDeinstallierendePackages.Where(x => alleZuDeinstallierendePackages.Any(y => y.Id == x.Id)))
                {
                    PackageInfo info = installation.InstalliertePackagesInfos.FirstOrDefault(x => x.Id == package.Id);
                    package.Installiert = false;
                    // Files are copied over only when the database record has none and the
                    // registry record has some, so an existing list is never overwritten.
                    if (info != null && info.InstallierteDateien.Any() && !package.InstallierteDateien.Any())
                    {
                        package.InstallierteDateien = info.InstallierteDateien;
                    }
                    package.SetInstallationspfade(installation.Installationspfad, Engine.Methoden.GetAppDataPath(installation.Installationspfad));
                }
            }

            List<PackageInfo> alleZuDeinstallierendenPackageInfos = zuDeinstallierendePackages.Where(x => alleZuDeinstallierendePackages.Any(y => y.Id == x.Id)).ToList();
            // Because the selected records were just marked as not installed (when the database
            // record loaded), this is true when nothing outside the selection remains installed.
            // It is also true when every package in the uninstall set is an instance package.
            bool kompletteDeinstallation = zuDeinstallierendePackages.All(x => !x.Installiert)
                                           || Engine.PackagesZurDeinstallation.All(x => x.EigeneProduktInstanz != null);
            // One progress step per created file. For example, packages with 10, 5 and 0 files
            // give 15. DeinstallierePackageInfo adds one per file, but only outside test mode.
            MaximumFortschritt = alleZuDeinstallierendenPackageInfos.Sum(x => x.ErstellteDateien.Count());
            Task.Run(async () => { await StarteDeinstallation(alleZuDeinstallierendenPackageInfos, installation.Instanznummer, kompletteDeinstallation); });
        }

        /// <summary>
        /// Uninstalls the given package records, running each definition's pre- and post-uninstall
        /// functions around the removal. A complete uninstall then clears .ini and .lan files in
        /// the install root, the setup writer's files, the instance registry key,
        /// Setupinformationen.info, the setup .exe files and the database record. A partial
        /// uninstall rewrites Setupinformationen.info instead. Any exception is logged and
        /// InstallationFertig is still raised; there is no abort and no restore.
        /// </summary>
        internal async Task StarteDeinstallation(List<PackageInfo> packageInfos, string instanznummer, bool kompletteDeinstallation)
        {
            try
            {
                AddProtokollText("ProtokollEintragStartDeinstallation");
                // An empty list counts as a complete uninstall.
                if (!packageInfos.Any())
                {
                    kompletteDeinstallation = true;
                }
                PackageInfo letztesMainPackage = null;
                // Definitions come only from packages still planned for removal. A record with no
                // matching definition skips the pre- and post-uninstall functions.
                List<Package> packages = Helper.PackageHelper.ZuDeinstallieren(Engine.PackagesZurDeinstallation, true);
                foreach (PackageInfo package in packageInfos)
                {
                    Package packageDefintion = packages.FirstOrDefault(x => x.Id == package.Id);
                    packageDefintion?.FuehreInstallationsFunktionenVorDerDeinstallationAus(Engine, () => { }, (s, p) => { AddProtokollText(s, p); });
                    DeinstallierePackageInfo(package, ref letztesMainPackage);
                    packageDefintion?.FuehreInstallationsFunktionenNachDerDeinstallationAus(Engine, () => { }, (s, p) => { AddProtokollText(s, p); });
                }
                // Errors while deleting .ini and .lan files are swallowed, so the rest of the
                // complete cleanup still runs.
                try
                {
                    if (kompletteDeinstallation)
                    {
                        foreach (ComparablePath file in Engine.Methoden.FileSystem.DirectoryGetFiles(Engine.Installationsoptionen.Installationspfad, "*.ini", SearchOption.TopDirectoryOnly, true))
                        {
                            Engine.Methoden.FileSystem.Delete(file);
                        }
                        foreach (ComparablePath file in Engine.Methoden.FileSystem.DirectoryGetFiles(Engine.Installationsoptionen.Installationspfad, "*.lan", SearchOption.TopDirectoryOnly, true))
                        {
                            Engine.Methoden.FileSystem.Delete(file);
                        }
                    }
                }
                catch (Exception) { }
                if(kompletteDeinstallation)
                {
                    new InstallationSetupWriter(Engine.Methoden.FileSystem, Engine.Methoden.Logging).RemoveFile(new DirectoryInfo(Engine.Installationsoptionen.Installationspfad.NormalizedPath));
                    RegistryHelper.EntferneRegistryInstanzKey(Engine, instanznummer);
                    ComparablePath setupPfad = Engine.Installationsoptionen.Installationspfad?.Combine("Setup");
                    ComparablePath installationssetupPfad = setupPfad?.Combine("Setupinformationen.info");
                    Engine.Methoden.Logging.Log($"Entfernen Setupinformationsdatei {installationssetupPfad}");
                    // The setup .exe files are listed before anything is removed. They are deleted
                    // only outside test mode.
                    ComparablePath[] autostartdateien = Engine.Methoden.FileSystem.DirectoryGetFiles(setupPfad, "*.exe", SearchOption.TopDirectoryOnly, true);
                    Engine.Methoden.FileDatabase.RemoveInstallationsinformationen(Engine.Installationsoptionen.Installationsinstanznummer, Engine.Methoden.Logging);
                    if (!Engine.TestMode)
                    {
                        // Each deletion has its own try block, so one failed file does not stop
                        // the others; failures are only logged.
                        try
                        {
                            if (Engine.Methoden.FileSystem.Exists(installationssetupPfad))
                            {
                                Engine.Methoden.FileSystem.Delete(installationssetupPfad);
                            }
                        }
                        catch (Exception ex)
                        {
                            Engine.Methoden.Logging.Exception($"Fehler beim entfernen der Datei {installationssetupPfad}: {ex.Message}", ex);
                        }
                        foreach (ComparablePath autostartdatei in autostartdateien)
                        {
                            try
                            {
                                if (Engine.Methoden.FileSystem.Exists(autostartdatei))
                                {
                                    Engine.Methoden.FileSystem.Delete(autostartdatei);
                                }
                            }
                            catch (Exception ex)
                            {
                                Engine.Methoden.Logging.Exception($"Fehler beim entfernen der Datei {autostartdatei}: {ex.Message}", ex);
                            }
                        }
                    }
                    // Reached only on a complete uninstall. The shared uninstaller entry goes only
                    // when no installation is left.
                    EntferneProgrammeUndFunktionenEintragWennKeineInstallationMehrVorhandenIst();
                }
                else
                {
                    ComparablePath setupPfad = Engine.Installationsoptionen.Installationspfad?.Combine("Setup");
                    ComparablePath installationssetupPfad = setupPfad?.Combine("Setupinformationen.info");
                    Engine.Methoden.Logging.Log($"Update Setupinformationsdatei {installationssetupPfad}");
                    // Partial uninstall: the removed packages' installed files and registry
                    // entries are cleared and the packages are marked as not installed. The file
                    // is written back and the database updated. If loading returns null, the file
                    // is deleted and not rewritten.
                    if (Engine.Methoden.FileSystem.Exists(installationssetupPfad))
                    {
                        try
                        {
                            Installationsinformationen installationsinformationen = InstallationsHelper.LadeInstallationsinformationen(Engine, installationssetupPfad);
                            if (installationsinformationen != null)
                            {
                                foreach (PackageInfo package in installationsinformationen.PackageInformationen.Where(x => packageInfos.Any(y => y.Id == x.Id)))
                                {
                                    package.InstallierteDateien.Clear();
                                    package.ErstellteRegistryEintraege.Clear();
                                    package.Installiert = false;
                                }
                            }

                            // The old file is deleted before
                            // SerialisiereInstallationsinformationen writes the updated version to
                            // the same path.
                            Engine.Methoden.FileSystem.Delete(installationssetupPfad);
                            if (installationsinformationen != null)
                            {
                                PackageHelper.SerialisiereInstallationsinformationen(installationsinformationen, Engine, installationssetupPfad);
                                Engine.Methoden.FileDatabase.UpdateInstallationsinformationen(installationsinformationen, Engine.Icons, Engine.Methoden.Logging);
                            }
                        }
                        catch (Exception ex)
                        {
                            Engine.Methoden.Logging.Exception($"Fehler beim Aktualisieren der Setupinformationen Datei.", ex);
                        }
                    }
                    else
                    {
                        Engine.Methoden.Logging.Log($"Datei mit Setupinformationen \"{installationssetupPfad}\" nicht gefunden.");
                    }
                }
                // DeinstallierePackageInfo logs the completion of a main package only when the
                // next one starts, so the last main package is closed here.
                string anzeigename = letztesMainPackage != null ? UebersetzungsHelper.HoleAnzeigename(letztesMainPackage.Id) : null;
                if (!string.IsNullOrEmpty(anzeigename))
                {
                    AddProtokollText("ProtokollEintragKomponenteCompleteDeinstallation", anzeigename);
                }
                AddProtokollText("ProtokollEintragSetupAbschluss");
                InstallationFertig?.Invoke();
            }
            catch (Exception e)
            {
                Engine.Methoden.Logging.Exception( "Fehler beim Deinstallieren der Instanz " + instanznummer + ".", e);
                InstallationFertig?.Invoke();
            }
        }

        /// <summary>
        /// Uses the ref parameter to track the current main package, meaning one shown in the
        /// product list. When a new main package arrives, the previous one's completion entry is
        /// logged, then the new one's begin entry. Outside test mode it deletes each created file,
        /// removes the parent folder once it holds no files, and removes the standalone product key
        /// and the package's registry values. In test mode only protocol entries are written.
        /// </summary>
        private void DeinstallierePackageInfo(PackageInfo package, ref PackageInfo letztesMainPackage)
        {
            if (package.AnzeigeInProduktAuflistung)
            {
                string anzeigename = letztesMainPackage != null ? UebersetzungsHelper.HoleAnzeigename(letztesMainPackage.Id) : null;
                if (!string.IsNullOrEmpty(anzeigename))
                {
                    AddProtokollText("ProtokollEintragKomponenteCompleteDeinstallation", anzeigename);
                }
                letztesMainPackage = package;
            }
            // True only for the package that was just made the main package, so packages not in
            // the product list get no begin entry.
            if (package.Id == letztesMainPackage?.Id)
            {
                string anzeigename = UebersetzungsHelper.HoleAnzeigename(package.Id);
                if (!string.IsNullOrEmpty(anzeigename))
                {
                    AddProtokollText("ProtokollEintragBeginnKomponenteDeinstallation", anzeigename);
                }
            }

            Engine.Methoden.Logging.Log("Deinstalliere Archiv: " + package.Id);
            if (!Engine.TestMode)
            {
                foreach (ComparablePath datei in package.ErstellteDateien)
                {
                    try
                    {
                        if (Engine.Methoden.FileSystem.Exists(datei))
                        {
                            Engine.Methoden.FileSystem.Delete(datei, Engine.Methoden.Logging.Exception);
                        }

                        // Only the file's direct parent folder is checked; higher folders are left
                        // as they are even if empty.
                        ComparablePath verzeichnis = datei?.GetDirectoryName();
                        if (!ComparablePath.IsNullOrEmpty(verzeichnis))
                        {
                            if (!Engine.Methoden.FileSystem.DirectoryGetFiles(verzeichnis).Any())
                            {
                                Engine.Methoden.FileSystem.DirectoryDelete(verzeichnis, Engine.Methoden.Logging.Exception);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Engine.Methoden.Logging.Exception($"Fehler beim entfernen der Datei {datei}: {e.Message}", e);
                    }
                    // Progress advances once per listed file, even when the file was missing or
                    // its deletion failed.
                    GesamtFortschritt += 1;
                }

                // The definition is looked up among top-level packages first, then among their
                // features.
                Package prog = Engine.PackagesZurDeinstallation.FirstOrDefault(p => p.Id == package.Id);
                if (prog == null)
                {
                    prog = Engine.PackagesZurDeinstallation.SelectMany(x => x.Features).FirstOrDefault(p => p.Id == package.Id);
                }

                RegistryHelper.EntferneRegistryEigenstaendigenProduktKey(prog, Engine);

                foreach (RegistryValue entry in package.ErstellteRegistryEintraege)
                {
                    // The root string is mapped to a hive and the key is opened for read and
                    // write. If OpenKey returns null, that value is skipped.
                    RegistryHive root = Share.Helper.RegistryHelper.RootStringToHive(entry.Root);
                    IRegistry key = Engine.Methoden.Registry.OpenKey(root, entry.Key, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    key?.DeleteValue(entry.Name);
                }
            }
        }

        /// <summary>
        /// Removes one registry-listed MSI product. Protocol entries are written only when the
        /// display name is non-empty and does not start with "key:" in any letter case. Progress
        /// advances by one either way.
        /// </summary>
        private void DeinstalliereMsiPackage(PackageAusRegistry package)
        {
            string anzeigename = UebersetzungsHelper.HoleAnzeigename(package.Typ, null, false);
            if (!string.IsNullOrEmpty(anzeigename) && anzeigename.ToLower()?.StartsWith("key:") == false)
            {
                AddProtokollText("ProtokollEintragBeginnKomponenteDeinstallation", anzeigename);
            }

            Engine.Methoden.Logging.Log("Deinstalliere MSI mit ProductCode: " + package.ProductCode);
            DeinstalliereMsiMitProductCode(package.ProductCode);

            if (!string.IsNullOrEmpty(anzeigename) && anzeigename.ToLower()?.StartsWith("key:") == false)
            {
                AddProtokollText("ProtokollEintragKomponenteCompleteDeinstallation", anzeigename);
            }

            GesamtFortschritt += 1;
        }

        /// <summary>
        /// MSI-based uninstall: MSI products are removed first, then the product package records. A
        /// complete run removes only the instance key and possibly the uninstaller entry; setup
        /// files and database records are not touched here. Errors are logged and
        /// InstallationFertig is still raised.
        /// </summary>
        private async Task StarteDeinstallation(List<PackageAusRegistry> msiPackages, List<PackageInfo> produktPackages, string instanznummer, bool kompletteDeinstallation)
        {
            try
            {
                AddProtokollText("ProtokollEintragStartDeinstallation");
                // With no MSI entries, the uninstall counts as complete whatever the product
                // records are.
                if (!msiPackages.Any())
                {
                    kompletteDeinstallation = true;
                }
                foreach (PackageAusRegistry package in msiPackages)
                {
                    DeinstalliereMsiPackage(package);
                }

                PackageInfo letztesMainPackage = null;
                foreach (PackageInfo package in produktPackages)
                {
                    DeinstallierePackageInfo(package, ref letztesMainPackage);
                }

                if (kompletteDeinstallation)
                {
                    RegistryHelper.EntferneRegistryInstanzKey(Engine, instanznummer);
                    EntferneProgrammeUndFunktionenEintragWennKeineInstallationMehrVorhandenIst();
                }

                AddProtokollText("ProtokollEintragSetupAbschluss");
                InstallationFertig?.Invoke();
            }
            catch (Exception e)
            {
                Engine.Methoden.Logging.Exception("Fehler während der Deinstallation von Msi-Packages der Instanz " + instanznummer + ".", e);
                InstallationFertig?.Invoke();
            }
        }
        
        /// <summary>
        /// Asks the file database whether any installation is left. Only when none is left is the
        /// shared uninstaller entry removed.
        /// </summary>
        private void EntferneProgrammeUndFunktionenEintragWennKeineInstallationMehrVorhandenIst()
        {
            if (!Engine.Methoden.FileDatabase.InstallationenVorhanden())
            {
                RegistryHelper.EntferneUninstaller(Engine);
            }
        }

        /// <summary>
        /// A code that is not a valid GUID is logged and skipped. Otherwise msiexec runs with /x
        /// (uninstall) and /qn (no UI) on a BackgroundWorker, using the code string exactly as
        /// given. Errors are logged and not rethrown, so the caller always continues. In test mode
        /// the worker does nothing.
        /// </summary>
        private void DeinstalliereMsiMitProductCode(string code)
        {
            Guid productCode;
            if (!Guid.TryParse(code, out productCode))
            {
                Engine.Methoden.Logging.Log("Ungültiger ProductCode: " + code);
                return;
            }
            BackgroundWorker sw = new BackgroundWorker();
            sw.DoWork += (sender, args) =>
            {
                try
                {
                    if (!Engine.TestMode)
                    {
                        Engine.Methoden.StarteUndLoggeProzess(new ProcessStartInfo("msiexec.exe", "/x " + code + " /qn"), Engine.Methoden.Logging.Exception);
                    }
                }
                catch (Exception e)
                {
                    Engine.Methoden.Logging.Exception("Fehler beim Deinstallieren der Msi mit dem ProductCode " + code + ".", e);
                }
            };
            sw.RunWorkerAsync();
            // Blocks the caller until the worker ends, sleeping about 1 ms per turn and pumping
            // Windows Forms messages with DoEvents meanwhile.
            while (sw.IsBusy)
            {
                Thread.Sleep(1);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Wraps the installation. The bool returned by StarteInstallationAsync is ignored; only
        /// the abort flags decide between the abort path and the finishing steps. Backups are
        /// removed only on success, while InstallationsAbbruch restores them.
        /// </summary>
        private async Task StarteInstallation()
        {
            try
            {
                await StarteInstallationAsync();
                // The closing entry is written before the abort check, so it appears in both
                // outcomes.
                AddProtokollText("ProtokollEintragSetupAbschluss");

                if (InstallationAutomatischAbgebrochen || InstallationManuellAbgebrochen)
                {
                    InstallationsAbbruch();
                    return;
                }

                if (!Engine.TestMode)
                {
                    // Applies only to an update where the suite belongs to an old installation:
                    // the old uninstall entries and uninstall folders are removed.
                    if (!Engine.Installationsoptionen.IstNeuinstallation && Engine.Installationsoptionen.IstSuiteZuEinerAltenInstallation)
                    {
                        InstallationsabschlussHelper.EntferneSetupsAusProgrammeUndFeaturesVonAltenInstallationen(Engine);
                        InstallationsabschlussHelper.EntferneUninstallOrdner(Engine);
                        InstallationsabschlussHelper.EntferneSLmobileAusProgrammeUndFeatures(Engine);
                        InstallationsabschlussHelper.EntferneAlteSLmobileRegistryEintraege(Engine);
                        InstallationsabschlussHelper.EntferneSLmobileUninstallOrdner(Engine);
                    }

                    // These steps are skipped for an instanceless suite.
                    if (!Engine.Installationsoptionen.InstanzloseSuite)
                    {
                        PartnerDatenHelper.KopierePartnerDaten(Engine.SetupExePfad, Engine.Installationsoptionen, Engine.Methoden);
                        InstallationsabschlussHelper.KopiereSetupExeBeiServerinstallation(Engine);
                        InstallationsabschlussHelper.LoescheAlteSqlScripteInVorlagenMandantenWennVorhanden(Engine);
                    }

                    // Retries file deletions that were skipped earlier, before the backups are
                    // removed.
                    Engine.Methoden.FileSystem.TryDeleteSkippedFileDeletions();

                    AddProtokollText("ProtokollEintragEntfernungDerSicherung");
                    Sicherungshelper.EntferneSicherungen(Engine);
                    AddProtokollText("ProtokollEintragEntfernungDerSicherungAbgeschlossen");
                }

                AddProtokollText("ProtokollEintragSetupAbschlussAbgeschlossen");
                InstallationFertig?.Invoke();
            }
            catch (Exception e)
            {
                Engine.Methoden.Logging.Log($"StarteInstallation() - Fehler bei der Setup-Ausführung:\r\n\r\nFehler:\r\n{e}");
                InstallationAutomatischAbgebrochen = true;
                InstallationsAbbruch();
            }
        }

        /// <summary>
        /// Checks first. A silent new single installation is refused if one with the same
        /// single-install name exists. An update is refused if the old standard XML version is
        /// below the required minimum. It then uninstalls the old MSI products, writes setup files,
        /// picks the top-level packages and runs InstallationsHelper, and afterwards removes stale
        /// files and writes registry and setup info. A refusal or an exception sets the automatic
        /// abort flag and returns false. The body has no await, so despite async it runs to
        /// completion on the calling thread.
        /// </summary>
        private async Task<bool> StarteInstallationAsync()
        {
            try
            {
                AddProtokollText("ProtokollEintragStartInstallation");
                if (Engine.MitSilentParamaterGestartet && Engine.Setupinformationen.IstEinzelInstallation && Engine.Installationsoptionen.IstNeuinstallation)
                {
                    IEnumerable<Installation> installationen = Engine.VorhandeneInstallationen.Where(x => x.EinzelInstallationsName == Engine.Setupinformationen.EinzelInstallationsName);

                    if (installationen.Count() != 0)
                    {
                        Engine.Methoden.Logging.Log($"StarteInstallationAsync() - Fehler bei der Setup-Ausführung:\r\n\r\nFehler: Die Installation [{Engine.Installationsoptionen.Installationspfad}] kann nicht hinzugefügt werden, da bereits eine Installation [{installationen.FirstOrDefault().Installationspfad}] existiert.");
                        InstallationAutomatischAbgebrochen = true;
                        return false;
                    }
                }

                if (Engine.Installationsoptionen.GewaehlteInstallation != null)
                {
                    Installation alteInstallation = Engine.Installationsoptionen.GewaehlteInstallation;
                    // The minimum comes from int.Parse, so a non-numeric value throws into the
                    // catch below and aborts the run. For example, a minimum of "5" against an old
                    // version of 4 is refused.
                    if (alteInstallation.HatStandardXml && !string.IsNullOrEmpty(Engine.Setupinformationen.MindestVersionStandardXml) && int.Parse(Engine.Setupinformationen.MindestVersionStandardXml) > alteInstallation.StandardXmlVersion)
                    {
                        Engine.Methoden.Logging.Log($"StarteInstallationAsync() - Fehler bei der Setup-Ausführung:\r\n\r\nFehler: Das Update ist erst ab Version {Engine.Setupinformationen.MindestVersionText} möglich." +
                            $" Bitte installieren Sie mindestens die Version {Engine.Setupinformationen.MindestVersionText} und reorganisieren Sie die Mandanten, bevor Sie das Update auf diese Version erneut starten.");
                        InstallationAutomatischAbgebrochen = true;
                        return false;
                    }

                    if (alteInstallation.InstallierteMsiPackagesInfos?.Any() == true)
                    {
                        // Cancelling is disabled before the old installation's MSI products are
                        // removed, since these steps run outside the backup restore.
                        AbbrechenMoeglich = false;
                        foreach (PackageAusRegistry package in alteInstallation.InstallierteMsiPackagesInfos)
                        {
                            Engine.Methoden.Logging.Log($"Deinstalliere MSI von {package.Typ} mit ProductCode: {package.ProductCode}");
                            if (!Engine.TestMode)
                            {
                                DeinstalliereMsiMitProductCode(package.ProductCode);
                            }
                        }
                    }
                }

                InstallationSetupWriter installationSetup = new InstallationSetupWriter(Engine.Methoden.FileSystem, Engine.Methoden.Logging);
                // The setup files are written with the language code into both the installation
                // and the app data directory before any package is installed.
                installationSetup.WriteFile(new DirectoryInfo(Engine.Installationsoptionen.Installationspfad.NormalizedPath), new DirectoryInfo(Engine.Installationsoptionen.AppDataPfad.NormalizedPath), Engine.Setupinformationen.Sprachversion.Kuerzel);

                List<Package> packagesZuInstallieren = PackageHelper.ZuInstallieren(Engine.Packages, false);
                List<Package> featurePackages = new List<Package>();
                // A package that is a feature of another selected package is taken off the
                // top-level list, so it is installed as a feature. For example, if A and B are
                // selected and A.Features contains B, only A remains.
                foreach (Package package in packagesZuInstallieren)
                {
                    if (packagesZuInstallieren.Where(x => x != package).Any(x => x.Features.Any(y => y.Id == package.Id)))
                    {
                        featurePackages.Add(package);
                    }
                }
                foreach (Package package in featurePackages)
                {
                    Engine.Methoden.Logging.Log($"Hauptpackage als Feature erkannt: {package.Id}. Wird als Feature installiert.");
                    packagesZuInstallieren?.Remove(package);
                }
                // When no top-level package remains, the selected features of all packages become
                // the top-level list.
                if (!packagesZuInstallieren.Any())
                {
                    packagesZuInstallieren = PackageHelper.ZuInstallieren(Engine.Packages.SelectMany(x => x.Features).ToList(), false);
                    Engine.Methoden.Logging.Log("Gewählte Feature-Packages: " + string.Join(", ", packagesZuInstallieren.Select(x => x.Id)));
                }
                else
                {
                    Engine.Methoden.Logging.Log("Gewählte Haupt-Packages: " + string.Join(", ", packagesZuInstallieren.Select(x => x.Id)));
                }

                // The full list including dependencies is used only to select the previous
                // installation's created files.
                List<Package> alleZuInstallierendenPackages = PackageHelper.ZuInstallieren(Engine.Packages, true);

                // The de-duplicated files the previous installation created for packages being
                // installed again. The list is empty when there is no previous installation.
                List<ComparablePath> alteErstellteDateien = Engine.Installationsoptionen?.GewaehlteInstallation?.InstalliertePackagesInfos?.Where(x => alleZuInstallierendenPackages.Any(y => y.Id == x.Id)).SelectMany(x => x.ErstellteDateien).Distinct().ToList() ?? new List<ComparablePath>();

                // InstallationsHelper drives each package through the callbacks:
                // InstalliereArchive and InstalliereExe do the work, and
                // ReaktionAufInstallationsergebnis records each result.
                InstallationsHelper.InstallierePackages(
                    Engine.Methoden,
                    packagesZuInstallieren,
                    Engine.MitSilentParamaterGestartet,
                    ReaktionAufInstallationsergebnis,
                    InstalliereArchive,
                    InstalliereExe,
                    Engine.TestMode);

                if (!Engine.TestMode)
                {
                    if (!InstallationAutomatischAbgebrochen && !InstallationManuellAbgebrochen)
                    {
                        // A file from the old installation is stale when no newly created path
                        // IsEqual to it. For example, old {a.dll, b.dll} and new {a.dll} delete
                        // b.dll, but only on update or repair.
                        List<ComparablePath> alleNeuErstelltenDateien = Engine.AngelegteDateien.SelectMany(x => x.Value).Where(x => !ComparablePath.IsNullOrEmpty(x)).ToList();
                        List<ComparablePath> zuLoeschendeDateien = new List<ComparablePath>();

                        foreach (ComparablePath datei in alteErstellteDateien)
                        {
                            if (!alleNeuErstelltenDateien.Any(x => x.IsEqual(datei)))
                            {
                                zuLoeschendeDateien.Add(datei);
                            }
                        }

                        if (zuLoeschendeDateien.Any() && (Engine.AktuelleSetupAktion == Share.Enum.SetupAktion.Aktualisieren || Engine.AktuelleSetupAktion == Share.Enum.SetupAktion.Reparieren))
                        {
                            Engine.Methoden.Logging.Log("Entferne veraltete Dateien aus früherer Installation");
                            foreach (ComparablePath alteDatei in zuLoeschendeDateien)
                            {
                                Engine.Methoden.FileSystem.Delete(alteDatei, Engine.Methoden.Logging.Exception);
                            }
                        }

                        // Run only after a successful, non-test installation: registry and install
                        // info are written, the install info is backed up, and the uninstaller
                        // entry is created with EntpackeDatei as its extractor.
                        RegistryHelper.ErzeugeOrderUpdateInstallationsinformationen(Engine, PruefeObPackageBereitsInstalliertWurde);
                        DeinstallationsHelper.SichereAlleInstallationsinformationen(Engine);
                        RegistryHelper.ErzeugeProgrammeUndFunktionenEintrag(Engine, EntpackeDatei);
                    }
                }
                else
                {
                    Engine.Methoden.Logging.Log("Im Testmodus werden keine Setupinformationen und Registryeinträge erzeugt");
                }
                return true;
            }
            catch (Exception e)
            {
                Engine.Methoden.Logging.Log($"StarteInstallationAsync() - Fehler bei der Setup-Ausführung:\r\n\r\nFehler:\r\n{e}");
                InstallationAutomatischAbgebrochen = true;
                return false;
            }
        }
        
        /// <summary>
        /// Creates a fresh container on each call and reads every distinct INI path the packages
        /// declare. Only files with at least one key are stored, keyed by normalized path, and read
        /// errors are ignored. Outside server installations the data directory inside the collected
        /// content is then replaced.
        /// </summary>
        private void LadeIniInhaltFallsVorhanden()
        {
            Engine.GefundenerIniDateiInhalt = new IniFileContentFromPath();
            foreach (ComparablePath iniPfad in GetInifilesFromPackages(Engine.Packages).Distinct())
            {
                try
                {
                    IniFileContent content = IniDateiHelper.LiesIniDatei(iniPfad, Engine);
                    if (content.Keys.Count > 0)
                    {
                        Engine.GefundenerIniDateiInhalt[iniPfad?.NormalizedPath] = content;
                    }
                }
                catch { }
            }

            if (!Engine.Installationsoptionen.ServerInstallation)
            {
                Engine.GefundenerIniDateiInhalt?.ErsetzeDatenverzeichnis(Engine);
            }
        }

        /// <summary>
        /// Walks packages recursively through Requires and Features, resolving each INI definition
        /// to a real path. Duplicates are avoided only within one level, and recursive results are
        /// appended as they are, so the caller applies Distinct.
        /// </summary>
        private IEnumerable<ComparablePath> GetInifilesFromPackages(List<Package> packages)
        {
            List<ComparablePath> result = new List<ComparablePath>();
            foreach (Package package in packages)
            {
                if (package.IniFiles != null && package.IniFiles.Count > 0)
                {
                    package.IniFiles.ForEach(iniFile =>
                    {
                        ComparablePath iniPfad = IniDateiHelper.GetRealPathFromIniFileDefinition(iniFile, Engine);
                        if (!result.Contains(iniPfad))
                        {
                            result.Add(iniPfad);
                        }
                    });
                }
                if (package.Requires != null && package.Requires.Count > 0)
                {
                    result.AddRange(GetInifilesFromPackages(package.Requires));
                }
                if (package.Features != null && package.Features.Count > 0)
                {
                    result.AddRange(GetInifilesFromPackages(package.Features));
                }
            }
            return result;
        }

        /// <summary>
        /// Spins while WarteAufAuswertungDesDialogs is set. A result flagged NichtProtokollieren or
        /// without a display name is not stored, so PruefeObPackageBereitsInstalliertWurde later
        /// returns false for it. After an abort, the result is forced to failed before it is
        /// stored. A protocol entry follows unless the result is NurInProtokoll.
        /// </summary>
        private void ReaktionAufInstallationsergebnis(Installationsergebnis ergebnis, ILogging logging)
        {
            logging.Log("Ermittle Reaktion auf Installationsergebnis");
            logging.Log("Warte auf Dialog");
            do { } while (WarteAufAuswertungDesDialogs);
            logging.Log("Warten auf Dialog abgeschlossen");
            if (ergebnis.NichtProtokollieren || string.IsNullOrEmpty(ergebnis.Anzeigename))
            {
                logging.Log("Ergebnis wird nicht Protokolliert");
                return;
            }
            if (InstallationAutomatischAbgebrochen || InstallationManuellAbgebrochen)
            {
                logging.Log("Installation abgebrochen");
                ergebnis.Erfolgreich = false;
            }
            logging.Log($"Füge zur Ergebnisliste hinzu: {ergebnis.Anzeigename} -> {ergebnis.Erfolgreich}");
            ErgebnisseDerInstallationen.Add(ergebnis);
            logging.Log("Hinzufügen abgeschlossen");
            string erfolgsText = ergebnis.Erfolgreich ? "erfolgreich" : "nicht erfolgreich";
            logging.Log($"Ermittle Ausgabetext");
            if (!ergebnis.NurInProtokoll)
            {
                AddProtokollText(ergebnis.Erfolgreich ? "ProtokollEintragKomponenteCompleteInstallation" : "ProtokollEintragKomponenteFehlerInstallation", ergebnis.Anzeigename);
            }
            Engine.Methoden.Logging.Log($"Installation von {ergebnis.Anzeigename} {erfolgsText} abgeschlossen");
        }

        /// <summary>
        /// After an abort it returns a failed result without doing any work. Otherwise
        /// InstallationsHelper.InstalliereProdukt gets this method and InstalliereExe back as
        /// callbacks, plus a callback that lowers MaximumFortschritt, both abort handlers and a
        /// check of the abort flags.
        /// </summary>
        private Installationsergebnis InstalliereArchive(Package package, bool still = false)
        {
            if (InstallationAutomatischAbgebrochen || InstallationManuellAbgebrochen)
            {
                return new Installationsergebnis(package, false, false, still);
            }
            return InstallationsHelper.InstalliereProdukt(
                package, Engine, SetupVariablen,
                Backgroundworker,
                still,
                (s, p) => { AddProtokollText(s, p); },
                ReaktionAufInstallationsergebnis,
                InstalliereArchive,
                InstalliereExe,
                () => { MaximumFortschritt--; },
                Engine.Methoden.Logging.Log,
                Engine.Methoden.Logging.Exception,
                AutomatischerInstallationsabbruch,
                ManuellerInstallationsabbruch,
                () => InstallationAutomatischAbgebrochen || InstallationManuellAbgebrochen,
                PruefeObPackageBereitsInstalliertWurde
                );
        }

        /// <summary>
        /// True only when a result with this id exists and succeeded. FirstOrDefault picks the
        /// earliest result stored for the id.
        /// </summary>
        private bool PruefeObPackageBereitsInstalliertWurde(string id)
        {
            Installationsergebnis vorhandenesErgebnis = ErgebnisseDerInstallationen.FirstOrDefault(x => x.Id == id);
            return vorhandenesErgebnis != null && vorhandenesErgebnis.Erfolgreich;
        }

        /// <summary>
        /// Sets the flags so that exactly one of them is true, then runs the shared abort.
        /// </summary>
        private void AutomatischerInstallationsabbruch()
        {
            InstallationAutomatischAbgebrochen = true;
            InstallationManuellAbgebrochen = false;
            InstallationsAbbruch();
        }

        private void ManuellerInstallationsabbruch()
        {
            InstallationAutomatischAbgebrochen = false;
            InstallationManuellAbgebrochen = true;
            InstallationsAbbruch();
        }

        /// <summary>
        /// Writes the manual or automatic abort text and, outside test mode, restores the backup.
        /// The exit code reflects the flags; automatic wins if both are set, and the code is
        /// unchanged if neither is. InstallationFertig is always raised at the end.
        /// </summary>
        private void InstallationsAbbruch()
        {
            string modus = InstallationManuellAbgebrochen ? "manuell" : "automatisch";
            Engine.Methoden.Logging.Log($"Installation wurde {modus} abgebrochen!");
            AddProtokollText(InstallationManuellAbgebrochen ? "AbbruchDurchBenutzer" : "FertigAutomatischerAbbruchUntertitel");

            if (!Engine.TestMode)
            {
                Engine.Methoden.Logging.Log("Stelle Sicherung wieder her, bzw entferne neue Dateien");
                AddProtokollText("ProtokollEintragWiederherstellungDerSicherung");
                Sicherungshelper.Wiederherstellung(Engine);
                AddProtokollText("ProtokollEintragWiederherstellungDerSicherungAbgeschlossen");
            }
            if (InstallationManuellAbgebrochen)
            {
                Engine.ExitCode = ExitCodes.ManualAbort;
            }
            if (InstallationAutomatischAbgebrochen)
            {
                Engine.ExitCode = ExitCodes.AutomaticAbort;
            }
            InstallationFertig?.Invoke();
        }

        /// <summary>
        /// Only external products are handled here. An already installed one is marked as done, its
        /// database settings are flagged as already installed, and a successful result is returned.
        /// Any other external product is installed through InstallationsHelper, with extraction
        /// routed through EntpackeDatei using a JSON-serialized ExtractPayload. A non-external
        /// package returns success without any action.
        /// </summary>
        private Installationsergebnis InstalliereExe(Package package)
        {
            if (InstallationAutomatischAbgebrochen || InstallationManuellAbgebrochen)
            {
                return new Installationsergebnis(package, false, false, false);
            }
            if (package.ExternesProdukt != null)
            {
                if (package.AktuellerStatus == Share.Enum.AktuellerStatus.Installiert)
                {
                    package.InstallationDurchgefuehrt = true;
                    if (package.DatenbankEinstellungen != null)
                    {
                        package.DatenbankEinstellungen.IstBereitsInstalliert = true;
                    }
                    return new Installationsergebnis(package, true, true, false);
                }
                else
                {
                    return InstallationsHelper.InstalliereExternesProdukt(
                        package, Engine, SetupVariablen,
                        (ExtractPayload extractModel) => EntpackeDatei(Share.Enum.EngineAktionen.EntpackePayload, Engine.Methoden.Json.Serialize(extractModel)),
                        Engine.Methoden.Logging.Exception,
                        AutomatischerInstallationsabbruch,
                        (s, p) => { AddProtokollText(s, p); },
                        DownloadExternesProdukt,
                        PruefeObPackageBereitsInstalliertWurde
                        );
                }
            }
            return new Installationsergebnis(package, true, false, false);
        }

        /// <summary>
        /// Returns (success, exception) paired with the downloaded path; the path stays empty on
        /// any failure. The work runs on a BackgroundWorker while the caller pumps messages. A
        /// test-mode run simulates 100 progress steps of 200 ms each, about 20 seconds.
        /// </summary>
        private KeyValuePair<KeyValuePair<bool, Exception>, ComparablePath> DownloadExternesProdukt(ExternesProdukt produkt)
        {
            KeyValuePair<bool, Exception> erfolgreicherDownload = new KeyValuePair<bool, Exception>(false, null);
            ComparablePath downloadPfad = new ComparablePath(string.Empty);
            BackgroundWorker sw = new BackgroundWorker();
            sw.DoWork += (sender, args) =>
            {
                IDownload download = Engine.Methoden.Download;
                try
                {
                    Task<int> taskGetFileSize = download.GetFileSizeAsync(produkt.DownloadUrl);
                    while (!taskGetFileSize.IsCompleted && !taskGetFileSize.IsFaulted && !taskGetFileSize.IsCanceled)
                    {
                        Thread.Sleep(1);
                        System.Windows.Forms.Application.DoEvents();
                    }
                    // Result rethrows a faulted task as an AggregateException, which the catch
                    // below turns into (false, exception).
                    int fileSize = taskGetFileSize.Result;
                    // Integer division: 5,500,000 bytes / 1024 = 5371, then / 1024 = 5, so this
                    // logs 5MB.
                    Engine.Methoden.Logging.Log($"Ermittelte Downloadgröße: {fileSize / 1024 / 1024}MB");
                    bool errorWhileGettingDesiredTempPath = false;
                    if (!Engine.Methoden.FileSystem.TesteTemppfad(Engine.Methoden.Logging.Log, Engine.Methoden.Logging.Exception, fileSize))
                    {
                        // Without a window no new path can be chosen, so the download is skipped
                        // and the result stays (false, null).
                        if (FensterViewModel == null)
                        {
                            errorWhileGettingDesiredTempPath = true;
                            Engine.Methoden.Logging.Log("Es steht nicht genügend Speicherplatz zum Download zur Verfügung, der Download kann nicht durchgeführt werden.");
                        }
                        else
                        {
                            Engine.Methoden.Logging.Log("Es steht nicht genügend Speicherplatz zum Download zur Verfügung. Warte auf Nutzerinteraktion zur neuen Temp-Pfad Auswahl.");
                            // The user picks a new temp folder through the dialog on the
                            // dispatcher, and the new path is then sent to the engine.
                            Engine.Methoden.FileSystem.LegeNeuenTemppfadFest(()=> FensterViewModel.FileBrowserDialog(Dispatcher), Engine.Methoden.Logging.Log, Engine.Methoden.Logging.Exception, fileSize);
                            FensterViewModel.Engine.SendMessage("SetzeTemppfadNeu", FensterViewModel.Engine.Methoden.FileSystem.TempPath());
                        }
                    }
                    ComparablePath temppfad = Engine.Methoden.FileSystem.TempPath();
                    if (!errorWhileGettingDesiredTempPath)
                    {
                        ComparablePath temporaererDownloadPfad = temppfad?.Combine($"{produkt.Name}.exe");
                        bool downloadErfolgreich;
                        if (Engine.TestMode)
                        {
                            downloadErfolgreich = true;
                            for (int i = 0; i < 100; i++)
                            {
                                Protokoll?.Remove(Protokoll.Last());
                                Protokoll.Add(new ProtokollEintragViewModel("DownloadFortschritt", i.ToString(CultureInfo.InvariantCulture)));
                                Thread.Sleep(200);
                            }
                        }
                        else
                        {
                            Engine.Methoden.Logging.Log($"Downloade {produkt.DownloadUrl} nach {temporaererDownloadPfad}");
                            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                            Task task = download.DownloadAsync(produkt.DownloadUrl, new FileInfo(temporaererDownloadPfad.NormalizedPath), cancellationTokenSource.Token, ShowDownloadProgress);
                            // Polls the download. When either abort flag is set, the token is
                            // cancelled; the task then ends as cancelled and counts as failed.
                            while (!task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
                            {
                                if (InstallationManuellAbgebrochen || InstallationAutomatischAbgebrochen)
                                {
                                    cancellationTokenSource.Cancel();
                                }
                                Thread.Sleep(1);
                                System.Windows.Forms.Application.DoEvents();
                            }
                            // Only a download that ran to completion counts; a faulted or
                            // cancelled one does not.
                            downloadErfolgreich = task.Status == TaskStatus.RanToCompletion;
                        }
                        if (downloadErfolgreich)
                        {
                            // Outside test mode the file must also exist. If it does not, the
                            // result stays (false, null) with an empty path.
                            if (Engine.Methoden.FileSystem.Exists(temporaererDownloadPfad) || Engine.TestMode)
                            {
                                erfolgreicherDownload = new KeyValuePair<bool, Exception>(true, null);
                                downloadPfad = temporaererDownloadPfad;
                            }
                        }
                        else
                        {
                            erfolgreicherDownload = new KeyValuePair<bool, Exception>(false, null);
                            // A failed or cancelled download's temp file is deleted.
                            Engine.Methoden.FileSystem.Delete(temporaererDownloadPfad);
                        }
                    }
                }
                catch (Exception e)
                {
                    erfolgreicherDownload = new KeyValuePair<bool, Exception>(false, e);
                }
            };
            sw.RunWorkerAsync();
            while (sw.IsBusy)
            {
                Thread.Sleep(1);
                System.Windows.Forms.Application.DoEvents();
            }
            return new KeyValuePair<KeyValuePair<bool, Exception>, ComparablePath>(erfolgreicherDownload, downloadPfad);
        }

        /// <summary>
        /// The percentage is rounded to two decimals in invariant culture; for example, 1,000 of
        /// 3,000 bytes gives "33.33". The latest DownloadFortschritt entry is updated in place, and
        /// one is added only when none exists yet.
        /// </summary>
        private void ShowDownloadProgress(int totalByteCount, int receivedByteCount)
        {
            string prozente = Math.Round(100d * receivedByteCount / totalByteCount, 2).ToString(CultureInfo.InvariantCulture);
            ProtokollEintragViewModel lastOrDefault = Protokoll.LastOrDefault(x => x.Key == "DownloadFortschritt");
            if (lastOrDefault == null)
            {
                Protokoll.Add(new  ProtokollEintragViewModel("DownloadFortschritt", prozente));
            }
            else
            {
                lastOrDefault.Parameter = new object[] { prozente };
            }
        }
    }
}
