/*
 * Builds and keeps the package model that drives the setup UI. The constructor reads installed
 * instances from the registry and splits them into suite and standalone installations, then
 * assembles the package tree from the setup information and saves the installation information.
 * SetzeAktuelleStatus is then called with the installation being targeted, or null for a first
 * install. It chooses the launch action, resets package statuses and passes the flattened package
 * list to type-specific methods (zip, Inno Setup, archive, standalone, MSI); the archive and MSI
 * paths end in SetzePackageStatus. Statuses live on shared Package objects, so a later step
 * overwrites an earlier one for the same package.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Serializing;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Helper.InnoSetupFinder;
using IxveNor.Setup.Share.Interfaces.Packages;
using RegistryHelper = IxveNor.Setup.Ui.Helper.RegistryHelper;

namespace IxveNor.Setup.Ui.Models
{
    /// <summary>
    /// Klasse für die Engine
    /// </summary>
    public class Engine : EngineBase
    {
        /// <summary>
        /// Gefundene relevante Installationen
        /// </summary>
        public List<Installation> VorhandeneInstallationen { get; set; }

        /// <summary>
        /// Gefundene zugewiesene eigenständige Produkt-Installationen
        /// </summary>
        public List<EinmaligeInstallation> VorhandeneEinmaligeInstallationen { get; set; }

        /// <summary>
        /// Die Packages welche über eigene Installationseinstellungen kontrolliert werden.
        /// </summary>
        public List<Package> PackagesMitEigenerProduktInstanz { get; set; }

        /// <summary>
        /// Prüft ob eine Sprachwechsel notwendig ist
        /// </summary>
        public bool IstSprachwechsel { get; set; }

        /// <summary>
        /// prüft ob die Mindestvoraussetzungen vorhanden sind
        /// </summary>
        public bool ErfuelltMindestVersion { get; set; }

        /// <summary>
        /// Die Packages, welche die IxveNor installiert.
        /// </summary>
        public List<Package> Packages { get; set; } = new List<Package>();

        /// <summary>
        /// IniFile Inhalte
        /// </summary>
        public IniFileContentFromPath GefundenerIniDateiInhalt { get; set; } = new IniFileContentFromPath();

        /// <summary>
        /// Speichert ab welchen Aktion ausgeführt wird
        /// </summary>
        public SetupAktion AktuelleSetupAktion { get; set; }

        /// <summary>
        /// Speichert die Installationsoptionen ab
        /// </summary>
        public Installationsoptionen Installationsoptionen { get; set; }

        /// <summary>
        /// Packages welche jetzt deinstalliert werden sollen
        /// </summary>
        public List<Package> PackagesZurDeinstallation { get; set; } = new List<Package>();

        /// <summary>
        /// Speichert alle angelegte Dateien
        /// </summary>
        public ConcurrentDictionary<string, ConcurrentBag<ComparablePath>> AngelegteDateien { get; set; }

        /// <summary>
        /// Speichert alle angelegte Registry Values
        /// </summary>
        public Dictionary<string, List<RegistryValue>> AngelegteRegistryValues { get; set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public Engine()
        {
            // The parameterless constructor only creates empty collections and skips registry
            // lookup, package building and status setup; Packages, PackagesZurDeinstallation and
            // GefundenerIniDateiInhalt already come from their property initializers.
            VorhandeneInstallationen = new List<Installation>();
            VorhandeneEinmaligeInstallationen = new List<EinmaligeInstallation>();
            AngelegteDateien = new ConcurrentDictionary<string, ConcurrentBag<ComparablePath>>();
            AngelegteRegistryValues = new Dictionary<string, List<RegistryValue>>();
            PackagesMitEigenerProduktInstanz = new List<Package>();
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public Engine(ISetupExternalMethods externalMethods,
                      LaunchAction launchAction,
                      Dispatcher currentDispatcher,
                      ComparablePath engineExePfad,
                      List<string> args) : base(externalMethods, launchAction, currentDispatcher, engineExePfad, args)
        {
            // Reads from the start arguments whether the user must choose a temp path; the
            // decision itself lies in StartParameterHelper.
            UserSelectTempPath = StartParameterHelper.MussTempfadWaehlen(args);

            // These collections must exist before ErzeugePackages runs below, because
            // ErmittleStatusVonEigenstaendigenInstallationen appends to
            // PackagesMitEigenerProduktInstanz while the packages are built.
            PackagesMitEigenerProduktInstanz = new List<Package>();
            AngelegteDateien = new ConcurrentDictionary<string, ConcurrentBag<ComparablePath>>();
            AngelegteRegistryValues = new Dictionary<string, List<RegistryValue>>();

            // Maps the LaunchAction given to the base class onto AktuelleSetupAktion before any
            // installation lookup; SetzeAktuelleStatus may change both later.
            SetzeSetupStatus();

            // One registry read yields both kinds of installation; the flag
            // InstallierteEigenstaendigeSuite decides the list for each entry, so every entry
            // lands in exactly one of the two lists.
            var installations = RegistryHelper.HoleInstallierteInstanzen(this, externalMethods);
            VorhandeneInstallationen = installations.Where(x => !x.InstallierteEigenstaendigeSuite).ToList();

            Methoden.Logging.Log($"{VorhandeneInstallationen.Count} Installationen ermittelt");

            // Standalone entries are wrapped into EinmaligeInstallation here, before
            // ErzeugePackages, because status detection for packages with their own product
            // instance looks them up by Installationsnummer.
            VorhandeneEinmaligeInstallationen = installations.Where(x => x.InstallierteEigenstaendigeSuite).Select(x => new EinmaligeInstallation(x, externalMethods)).ToList();

            Methoden.Logging.Log($"{VorhandeneEinmaligeInstallationen.Count} einmalige Installationen ermittelt"); 

            // During uninstall only the registry instances are considered; Inno Setup and mobile
            // installations are added to the list only for other launch actions.
            if (LaunchAction != LaunchAction.Uninstall)
            {
                IxveNorProduktFinder.FuegeInnoSetupInstallationenHinzu(VorhandeneInstallationen,
                    externalMethods);

                // The mobile installation search is narrowed to the language code of this setup.
                IxveNorProduktFinder.FuegeSLmobileInstallationHinzu(VorhandeneInstallationen,
                    Setupinformationen.Sprachversion.Kuerzel, externalMethods);
            }

            //Alle Packages zusammenbauen
            Packages = ErzeugePackages(Setupinformationen.ExternePackages, Setupinformationen.DummyPackages, Setupinformationen.Packages);

            //Alle Installationsinformationen in der Datei IxveNor.Suite.installationsinformationen speichern
            DeinstallationsHelper.SichereAlleInstallationsinformationen(this);
            // All installation information is saved on every start, but the uninstall information
            // is refreshed only when not uninstalling.
            if (LaunchAction != LaunchAction.Uninstall)
            {
                DeinstallationsHelper.AktualisiereDeinstallationsinformationen(this);
            }
        }

        /// <summary>
        /// Prüft ob der User ein Temp Pfad selbst auswählen muss
        /// </summary>
        public bool UserSelectTempPath { get; set; }

        /// <summary>
        /// Setzt den Aktuellen Installationsstatus (Installation, Reparatur, Deinstallation)
        /// </summary>
        public void SetzeSetupStatus()
        {
            // LaunchAction values other than these three leave AktuelleSetupAktion unchanged, and
            // the log line then shows the earlier value.
            switch (LaunchAction)
            {
                case LaunchAction.Install:
                    AktuelleSetupAktion = SetupAktion.Installieren;
                    break;
                case LaunchAction.Repair:
                    AktuelleSetupAktion = SetupAktion.Reparieren;
                    break;
                case LaunchAction.Uninstall:
                    AktuelleSetupAktion = SetupAktion.Deinstallieren;
                    break;
            }

            // Logs the final mode on each call, including the later call from SetzeAktuelleStatus.
            Methoden.Logging.Log($"Setup Modus: {AktuelleSetupAktion}");
        }

        /// <summary>
        /// Erzeugt aus den Werten der XML die Packages
        /// </summary>
        /// <param name="externePackages"></param>
        /// <param name="dummyPackages"></param>
        /// <param name="installationPackagesEinstellungen"></param>
        /// <returns></returns>
        public List<Package> ErzeugePackages(List<ExternesProdukt> externePackages, List<DummyProdukt> dummyPackages, List<PackageEinstellungen> installationPackagesEinstellungen)
        {
            // Packages are collected in three groups: external products, then dummy products, then
            // the packages from the setup settings. Each package gets a flag that is true when any
            // settings entry lists its name (for settings packages, its Typ) among its Features.
            var packages = new List<Package>();

            if (externePackages != null)
            {
                packages.AddRange(externePackages.Select(x => new Package(x, installationPackagesEinstellungen.Any(y => y.Einstellungen.Features.Any(z => z == x.Name))) { }).ToList());

                // Datenbankeinstellungen für Package mit ID SQLSERVER in der Installationsdatei an vorhandenen Produkt-Package übergeben
                if (Setupinformationen.DatenbankEinstellungen != null)
                {
                    // At this point the list holds only external packages, so the database
                    // settings can attach only to an external package whose Id equals ProduktName;
                    // the first match wins.
                    var package = packages.FirstOrDefault(x => x.Id == Setupinformationen.DatenbankEinstellungen.ProduktName);

                    if (package != null)
                    {
                        package.DatenbankEinstellungen = Setupinformationen.DatenbankEinstellungen;
                    }
                }
            }

            if (dummyPackages != null)
            {
                packages.AddRange(dummyPackages.Select(x => new Package(x, installationPackagesEinstellungen.Any(y => y.Einstellungen.Features.Any(z => z == x.Name))) { }).ToList());
            }

            // A null settings list adds no packages here; the settings packages also receive the
            // setup version.
            packages.AddRange(installationPackagesEinstellungen?.Select(x => new Package(x, installationPackagesEinstellungen.Any(y => y.Einstellungen.Features.Any(z => z == x.Typ)), Setupinformationen.Version) { }).ToList() ?? new List<Package>());

            // Standalone status detection runs on the full flat list before feature and
            // requirement copies are made below, so the copies are made from packages that already
            // carry the detected values.
            ErmittleStatusVonEigenstaendigenInstallationen(packages);
            var featuredPackages = new List<Package>();
            var requiredPackages = new List<Package>();
            
            // ermittel die Feature Packages für die jeweiligen Packages
            foreach (var package in packages)
            {
                // Datenbank Parent zuweisen
                if (!string.IsNullOrEmpty(package.AbhaengigeInstallation))
                {
                    // The parent is looked up by Id among all packages. When no parent matches,
                    // the dependency stays unassigned. The parent's list is created on first use,
                    // and the original package object is added, not a copy.
                    var parent = packages.FirstOrDefault(x => x.Id == package.AbhaengigeInstallation);

                    if (parent != null)
                    {
                        parent.AbhaengigePackages = parent.AbhaengigePackages ?? new List<Package>();
                        parent.AbhaengigePackages.Add(package);
                    }
                }
            }

            foreach (var package in packages)
            {
                // Every package, including ones later removed from the top level, gets its
                // Requires and Features resolved. Example: settings for A list feature B and
                // settings for B require C. A.Features then holds a copy of B whose Requires holds
                // a copy of C, and B gets its own copy of C. featuredPackages holds B and
                // requiredPackages holds C twice, so only A stays on top.
                SetzeFeaturesUndRequiresDeep(package, packages, requiredPackages, featuredPackages);
            }

            // Removing the originals leaves on top only packages that no configuration references;
            // referenced ones survive only as copies inside Features or Requires. The Contains
            // check skips duplicate entries after the first removal.
            foreach (var package in featuredPackages)
            {
                // Feature Packages die bereits im Product Package als Feature vorhanden sind als Package entfernen
                if (packages.Contains(package))
                {
                    packages?.Remove(package);
                }
            }

            // Requirements are removed the same way; a package that is both feature and
            // requirement is already gone after the loop above.
            foreach (var package in requiredPackages)
            {
                // RequiredPackages welche bereits in einer Package Abhängigkeit zugewiesen sind als Package entfernen
                if (packages.Contains(package))
                {
                    packages?.Remove(package);
                }
            }

            // Returns the top-level list; a parent's AbhaengigePackages may still point at package
            // objects that were removed from it.
            return packages;
        }

        /// <summary>
        /// Setzt die Features und die Requires rekursiv in den übergebenen Package
        /// </summary>
        /// <param name="package"></param>
        /// <param name="packages"></param>
        /// <param name="requiredPackages"></param>
        /// <param name="featuredPackages"></param>
        private void SetzeFeaturesUndRequiresDeep(Package package, List<Package> packages, List<Package> requiredPackages, List<Package> featuredPackages)
        {
            try
            {
                // Each Requires and Features entry becomes a separate copy made through a JSON
                // round trip, so the same package can sit under several parents without them
                // sharing one object.
                var jsonSerializer = new Json();

                // Only packages whose Id matches a settings Typ get their lists rebuilt; the
                // Requires and Features of any other package are left as they are.
                var packageConfiguration = Setupinformationen.Packages.FirstOrDefault(x => x.Typ == package.Id);

                if (packageConfiguration != null)
                {
                    package.Requires = new List<Package>();
                    package.Features = new List<Package>();

                    // Requirement ids that match no package are skipped without a log entry.
                    foreach (var require in packageConfiguration.Einstellungen.Requires)
                    {
                        var requiredByConfig = packages.FirstOrDefault(x => x.Id == require);

                        if (requiredByConfig != null)
                        {
                            var requiredPackage = jsonSerializer.CopyByJson(requiredByConfig);
                            // Version is set from the source again after the copy, so the copy
                            // carries the source's Version whatever the JSON round trip does with
                            // it.
                            requiredPackage.Version = requiredByConfig.Version;

                            package.Requires.Add(requiredPackage);

                            // Recursion runs on the copy, so nested requirements attach to it and
                            // not to the original. It follows the configured references depth
                            // first and keeps no record of visited packages, so it ends only when
                            // those references contain no cycle.
                            SetzeFeaturesUndRequiresDeep(requiredPackage, packages, requiredPackages, featuredPackages);
                            // The original, not the copy, is recorded, so that ErzeugePackages can
                            // remove it from the top-level list.
                            requiredPackages.Add(requiredByConfig);
                        }
                    }

                    foreach (var feature in packageConfiguration.Einstellungen.Features)
                    {
                        var featuredByConfig = packages.FirstOrDefault(x => x.Id == feature);

                        if (featuredByConfig != null)
                        {
                            var featuredPackage = jsonSerializer.CopyByJson(featuredByConfig);
                            featuredPackage.Version = featuredByConfig.Version;

                            package.Features.Add(featuredPackage);
                            // Features are resolved like requirements: each is copied and nested
                            // recursively, and the original is recorded for removal.
                            SetzeFeaturesUndRequiresDeep(featuredPackage, packages, requiredPackages, featuredPackages);
                            featuredPackages.Add(featuredByConfig);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed. The package may keep partly filled
                // Requires or Features lists, and the caller goes on with the other packages.
                Methoden.Logging.Exception($"Fehler beim Setzen der Feature und Required Packages für {package.Id}: {e.Message}", e);
            }
        }

        /// <summary>
        /// Ermittelt den Status einer Eigenständigen Installation
        /// </summary>
        /// <param name="packages"></param>
        public void ErmittleStatusVonEigenstaendigenInstallationen(List<Package> packages)
        {
            //// Status der eigenständigen Installationen ermitteln
            if (packages.Any(x => x.EigeneProduktInstanz != null))
            {
                // Each package with its own product instance is judged from several sources in
                // order. First comes a detected standalone installation whose Installationsnummer
                // equals the package's Art, of which only the first match is used. Failing that,
                // the InstalliertWenn expression decides. Last, a check that the installation
                // directory exists can overrule both.
                foreach (var eigenstaendigeInstanz in packages.Where(x => x.EigeneProduktInstanz != null))
                {
                    var produkt = VorhandeneEinmaligeInstallationen?.FirstOrDefault(x => x.Installationsnummer == eigenstaendigeInstanz.Art);
                    var produktInstallationErkannt = false;
                    var installiertWenn = eigenstaendigeInstanz.EigeneProduktInstanz.InstalliertWenn;
                    var installierteVersion = eigenstaendigeInstanz.EigeneProduktInstanz.InstallierteVersion;
                    // The configured installation path has its variables replaced first; it is
                    // used only when no detected installation supplies a path.
                    var produktInstallationspfad = new ComparablePath(SetupVariablenHelper.ErsetzeVariablenDurchWert(this, eigenstaendigeInstanz.EigeneProduktInstanz.Installationspfad?.NormalizedPath, eigenstaendigeInstanz));

                    if (produkt != null)
                    {
                        produktInstallationErkannt = true;
                        // A detected installation supplies both version and path and replaces the
                        // configured values.
                        installierteVersion = produkt.Version;
                        produktInstallationspfad = produkt.Installationspfad;
                    }
                    else if (!string.IsNullOrEmpty(installiertWenn))
                    {
                        // A value without a leading $ is read as a boolean literal; text that
                        // doesn't parse, such as "yes", yields false. A value starting with $ is
                        // evaluated as a condition over the package's variables.
                        if (installiertWenn?.StartsWith("$") != true)
                        {
                            bool.TryParse(installiertWenn, out produktInstallationErkannt);
                        }
                        else
                        {
                            produktInstallationErkannt = InstallationsBedingung.BedingungErfuellt(installiertWenn, eigenstaendigeInstanz.Variablen, Methoden);
                        }
                    }

                    // The package is recorded whether or not it was detected. The list is appended
                    // to and never cleared here, so each call of this method adds the packages
                    // again; both ErzeugePackages and SetzeArchivPackageStatus call it.
                    PackagesMitEigenerProduktInstanz.Add(eigenstaendigeInstanz);

                    // A set path whose directory is missing overrides every earlier detection; an
                    // empty path leaves the detection as it is.
                    if (!ComparablePath.IsNullOrEmpty(produktInstallationspfad) && !Methoden.FileSystem.DirectoryExists(produktInstallationspfad))
                    {
                        produktInstallationErkannt = false;
                    }

                    if (produktInstallationErkannt)
                    {
                        // A detected instance starts as a planned update; this stays in place when
                        // no installed version string is known.
                        eigenstaendigeInstanz.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                        eigenstaendigeInstanz.GeplanterStatus = GeplanterStatus.Installieren;
                        eigenstaendigeInstanz.Operation = GeplanteOperation.Update;

                        if (!string.IsNullOrEmpty(installierteVersion))
                        {
                            if (installierteVersion?.StartsWith("$") == true)
                            {
                                // A $-prefixed version names a variable; Trim removes every $ at
                                // both ends, so "$Version$" looks up the variable named Version.
                                var variablen = eigenstaendigeInstanz.Variablen.Where(x => x.Name == installierteVersion.Trim('$'));
                                installierteVersion = VariablenHelper.ErmittleVariablenWert<string>(variablen.ToList(),
                                    eigenstaendigeInstanz.Variablen,
                                    Methoden, true);
                            }

                            // An unresolved variable, meaning null or a result still containing $,
                            // leaves the version unknown, and the instance is taken out of the
                            // plan.
                            if (installierteVersion == null || installierteVersion.Contains("$"))
                            {
                                eigenstaendigeInstanz.GeplanterStatus = GeplanterStatus.Nichts;
                                eigenstaendigeInstanz.Operation = GeplanteOperation.Nichts;
                                eigenstaendigeInstanz.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                            }

                            else if (!string.IsNullOrEmpty(installierteVersion))
                            {
                                // Both installed versions are parsed from the same string; a
                                // string that isn't a valid version makes the Version constructor
                                // throw, and nothing in this method catches it.
                                eigenstaendigeInstanz.InstallierteAnzeigeVersion = new Version(installierteVersion);
                                eigenstaendigeInstanz.InstallierteVersion = new Version(installierteVersion);

                                // Example: package version 2.1 against installed 2.1 gives a
                                // repair. Installed 2.3 gives a downgrade with nothing planned.
                                // Installed 1.9 keeps the planned update.
                                if (eigenstaendigeInstanz.InstallierteVersion == eigenstaendigeInstanz.Version)
                                {
                                    eigenstaendigeInstanz.Operation = GeplanteOperation.Nichts;
                                    eigenstaendigeInstanz.AktuellerStatus = AktuellerStatus.Installiert;
                                    eigenstaendigeInstanz.GeplanterStatus = GeplanterStatus.Reparieren;
                                }
                                else if (eigenstaendigeInstanz.InstallierteVersion > eigenstaendigeInstanz.Version)
                                {
                                    eigenstaendigeInstanz.AktuellerStatus = AktuellerStatus.Installiert;
                                    eigenstaendigeInstanz.Operation = GeplanteOperation.Downgrade;
                                    eigenstaendigeInstanz.GeplanterStatus = GeplanterStatus.Nichts;
                                }
                                else if (eigenstaendigeInstanz.InstallierteVersion < eigenstaendigeInstanz.Version)
                                {
                                    eigenstaendigeInstanz.Operation = GeplanteOperation.Update;
                                }

                                // Uninstall overrides the comparison, but only inside this branch,
                                // so it applies only when an installed version was resolved.
                                if (LaunchAction == LaunchAction.Uninstall)
                                {
                                    eigenstaendigeInstanz.AktuellerStatus = AktuellerStatus.Installiert;
                                    eigenstaendigeInstanz.GeplanterStatus = GeplanterStatus.Deinstallieren;
                                    eigenstaendigeInstanz.Operation = GeplanteOperation.Nichts;
                                }
                            }
                        }
                    }
                    else
                    {
                        // An undetected instance is neither installed nor planned.
                        eigenstaendigeInstanz.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                        eigenstaendigeInstanz.GeplanterStatus = GeplanterStatus.Nichts;
                        eigenstaendigeInstanz.Operation = GeplanteOperation.Nichts;
                    }
                }
            }
        }

        /// <summary>
        /// setzt die aktuellen Packages (Eigenschaften AktuellerStatus, InstallierteVersion) nach Prüfung der aktuellen Installationsverzeichnisse
        /// </summary>
        /// <param name="aktuelleInstallation"></param>
        public void SetzeAktuelleStatus(Installation aktuelleInstallation)
        {
            // A null installation means a first install; the database settings from
            // Setupinformationen are assigned again to the first package that has any.
            if (aktuelleInstallation == null)
            {
                // DBEinstellung erneut setzen bei Erstinstallation
                var package = Packages?.FirstOrDefault(x => x.DatenbankEinstellungen != null);
                if (package != null)
                {
                    package.DatenbankEinstellungen = Setupinformationen?.DatenbankEinstellungen;
                }
            }

            IstSprachwechsel = false;
            if (aktuelleInstallation != null)
            {
                // A language switch needs both a differing language and the setup's UmwandelbarIn
                // naming the installed language. Example: with installed X and setup Y,
                // UmwandelbarIn X gives true and UmwandelbarIn Z gives false.
                if (aktuelleInstallation.Sprachversion != Setupinformationen.Sprachversion.Kuerzel
                    && Setupinformationen.Sprachversion.UmwandelbarIn == aktuelleInstallation.Sprachversion)
                {
                    IstSprachwechsel = true;
                }
            }

            // Outside uninstall the launch action is worked out again from the target. The same
            // version as this setup means repair; anything else, including no installation, means
            // install. Parsing throws on a malformed installed version.
            if (LaunchAction != LaunchAction.Uninstall)
            {
                //Aktion setzen
                if (aktuelleInstallation != null && Setupinformationen.Version == new Version(aktuelleInstallation.Version))
                {
                    LaunchAction = LaunchAction.Repair;
                    AktuelleSetupAktion = SetupAktion.Reparieren;
                }
                else
                {
                    LaunchAction = LaunchAction.Install;
                    AktuelleSetupAktion = SetupAktion.Installieren;
                }
            }

            // The minimum version check starts as met and can only be cleared below.
            // SetzeSetupStatus then brings AktuelleSetupAktion in line with the possibly changed
            // LaunchAction, and statuses are reset before the per-type methods set them again.
            ErfuelltMindestVersion = true;
            SetzeSetupStatus();
            PackageHelper.ResetStatus(Packages);

            if (aktuelleInstallation != null)
            {
                // int.Parse throws when MindestVersionStandardXml is not a whole number. Example:
                // minimum 5 and installed StandardXmlVersion 3 clear ErfuelltMindestVersion, which
                // SetzeInnoSetupStatus uses to choose between install and nothing.
                if (aktuelleInstallation.HatStandardXml && !string.IsNullOrEmpty(Setupinformationen.MindestVersionStandardXml) && int.Parse(Setupinformationen.MindestVersionStandardXml) > aktuelleInstallation.StandardXmlVersion)
                {
                    ErfuelltMindestVersion = false;
                }

                // Only top-level packages are counted here; zip packages nested as features are
                // not seen.
                var zipPackages = Packages.Where(p => p.Type == PaketTyp.Zip).ToList();

                // A compatible setup version plus exactly one top-level zip package sets only the
                // zip statuses. The method then returns before the version-based action mapping
                // and all other status methods.
                if (!string.IsNullOrEmpty(Setupinformationen.KompatibleSetupVersion) && zipPackages.Count == 1)
                {
                    #region Suite Packages

                    SetzeEigenstaendigesPackageStatus(aktuelleInstallation, zipPackages);

                    #endregion
                    return;
                }

                var setupVersion = Setupinformationen.Version;
                var installierteVersion = new Version(aktuelleInstallation.Version);
                // An installed version newer than the setup matches neither check, so
                // AktuelleSetupAktion keeps the value from SetzeSetupStatus.
                if (setupVersion == installierteVersion)
                {
                    AktuelleSetupAktion = SetupAktion.Reparieren;
                }

                if (setupVersion > installierteVersion)
                {
                    AktuelleSetupAktion = SetupAktion.Aktualisieren;
                }

                // Uninstall wins over both comparisons.
                if (LaunchAction == LaunchAction.Uninstall)
                {
                    AktuelleSetupAktion = SetupAktion.Deinstallieren;
                }

                // Flattens one level: the direct features of each top-level package, followed by
                // the top-level packages themselves. Deeper features are not in the list, though
                // SetzeEinmaligeInstallationPackageStatus searches one more level.
                var packages = Packages.SelectMany(x => x.Features).ToList();

                packages.AddRange(Packages);
                
                // Installations tied to an old product setup use only the Inno Setup path. All
                // others run archive, standalone and MSI detection in that order, so for a package
                // matched by several of them, the last one wins.
                if (aktuelleInstallation.IstSuiteZuEinerAltenInstallation)
                {
                    #region Alte Packages

                    SetzeInnoSetupStatus(aktuelleInstallation, packages);

                    #endregion
                }
                else
                {
                    #region Archiv Packages

                    SetzeArchivPackageStatus(aktuelleInstallation, packages, setupVersion);

                    #endregion

                    #region Einmalige Installationen

                    SetzeEinmaligeInstallationPackageStatus(aktuelleInstallation, packages);

                    #endregion

                    #region MSI Packages

                    SetzeMSIPackageStatus(aktuelleInstallation, packages, setupVersion);

                    #endregion
                }
            }
        }

        #region PackageInfo

        /// <summary>
        /// Setzt den Status der archivierten Installationen (sprich keine MSI oder EXE) anhand der aktuellen Installations-Informationen (InstalliertePackagesInfos)
        /// </summary>
        /// <param name="aktuelleInstallation"></param>
        /// <param name="packages"></param>
        /// <param name="setupVersion"></param>
        private void SetzeArchivPackageStatus(Installation aktuelleInstallation, List<Package> packages, Version setupVersion)
        {
            // Without package infos the method returns before the standalone detection below runs
            // again.
            if (aktuelleInstallation.InstalliertePackagesInfos == null || !aktuelleInstallation.InstalliertePackagesInfos.Any())
            {
                return;
            }

            // Repeats standalone detection on the flattened list, which now holds the feature
            // copies that ErzeugePackages created after its own detection run.
            ErmittleStatusVonEigenstaendigenInstallationen(packages);

            foreach (var packageInfo in aktuelleInstallation.InstalliertePackagesInfos)
            {
                // 1.  Versuche das entsprechende Package über ID zu finden
                var package = packages.FirstOrDefault(x => x.Id == packageInfo.Id);

                // 2.  Versuche ein Sprachwechsel-Package für die vorhandene Sprachversion zu finden
                if (package == null && IstSprachwechsel)
                {
                    package = PackageHelper.FindeSprachwechselPackage(
                        aktuelleInstallation,
                        packages,
                        packageInfo.Id,
                        Setupinformationen.Sprachversion.Kuerzel,
                        Methoden.Logging.Log);
                }

                // 3.  Versuche über Typ-Wechsel (Features) das entsprechende Package zu finden.
                if (package == null)
                {
                    package = packages.FirstOrDefault(x => x.Typwechsel?.Any(y => y.Von == packageInfo.Id) == true);

                    // A type change maps the old Id to its successor; packageInfo.Id is rewritten
                    // on the installation object itself, so later code reading these infos sees
                    // the new Id.
                    if (package != null)
                    {
                        package.ReplacesPackageWithId = packageInfo.Id;
                        packageInfo.Id = package.Id;
                    }
                }

                if (package != null)
                {
                    // Packages recorded as not installed get only their status and don't go
                    // through SetzePackageStatus.
                    if (packageInfo.Installiert == false)
                    {
                        package.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                    }
                    else
                    {
                        package.AktuellerStatus = AktuellerStatus.Installiert;

                        package.InstallierteAnzeigeVersion = new Version(packageInfo.Version);
                        package.InstallierteVersion = new Version(packageInfo.InterneVersion ?? packageInfo.Version);

                        // For zip packages without their own status detection, an older installed
                        // version counts as not installed. Example: installed internal 2.0 against
                        // package internal 2.1 gives NichtInstalliert. Without a package internal
                        // version, the package Version is compared.
                        if (package.Type == PaketTyp.Zip && !package.HatEigeneStatusErkennung)
                        {
                            if (package.InstallierteVersion < (package.InterneVersion ?? package.Version))
                            {
                                package.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                            }
                        }

                        // SetzePackageStatus derives Operation and GeplanterStatus from these
                        // versions and the current setup action.
                        SetzePackageStatus(package, aktuelleInstallation.Installationspfad, setupVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Setzt den Status der Einmaligen Installationen (zugewiesen | eigenständig) anhand der aktuellen Installations-Informationen (ZugewieseneEigenstaendigenProdukte)
        /// </summary>
        /// <param name="aktuelleInstallation"></param>
        /// <param name="packages"></param>
        private void SetzeEinmaligeInstallationPackageStatus(Installation aktuelleInstallation, List<Package> packages)
        {
            // Each product assigned to the installation is matched by Id in the list, then among
            // the features of the listed packages; this reaches one level deeper than the
            // flattened list.
            aktuelleInstallation.ZugewieseneEigenstaendigeProdukte.ForEach(z =>
            {
                Package package = packages.FirstOrDefault(x => x.Id == z.Produkt);

                if (package == null)
                {
                    foreach (var parent in packages)
                    {
                        package = parent.Features.FirstOrDefault(x => x.Id == z.Produkt);

                        if (package != null)
                        {
                            break;
                        }
                    }
                }

                // new Version throws on a missing or malformed version. HatEigeneStatusErkennung
                // marks the package as handled by this path.
                if (package != null)
                {
                    package.InstallierteAnzeigeVersion = new Version(z.Version);
                    package.InstallierteVersion = new Version(z.InterneVersion);
                    package.HatEigeneStatusErkennung = true;

                    // Only repair and update compare versions; uninstall just plans removal, and a
                    // plain install leaves the statuses unchanged. Example: package internal 3.0
                    // against installed 2.5 gives an update, against 3.2 a downgrade with nothing
                    // planned, and against 3.0 a repair.
                    switch (AktuelleSetupAktion)
                    {
                        case SetupAktion.Reparieren:
                        case SetupAktion.Aktualisieren:
                        {
                            if (package.InterneVersion > package.InstallierteVersion)
                            {
                                package.AktuellerStatus = AktuellerStatus.Installiert;
                                package.GeplanterStatus = GeplanterStatus.Installieren;
                                package.Operation = GeplanteOperation.Update;
                            }
                            else if (package.InterneVersion < package.InstallierteVersion)
                            {
                                package.AktuellerStatus = AktuellerStatus.Installiert;
                                package.GeplanterStatus = GeplanterStatus.Nichts;
                                package.Operation = GeplanteOperation.Downgrade;
                            }
                            else
                            {
                                package.AktuellerStatus = AktuellerStatus.Installiert;
                                package.GeplanterStatus = GeplanterStatus.Reparieren;
                                package.Operation = GeplanteOperation.Nichts;
                            }

                            break;
                        }
                        case SetupAktion.Deinstallieren:
                            package.GeplanterStatus = GeplanterStatus.Deinstallieren;
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Setzt den Status anhand der MSI Registry Einträge IxveNor.Suite.msi.xml und der Installationsinformationen (Registry InstalliertePaketInfos)
        /// </summary>
        /// <param name="aktuelleInstallation"></param>
        /// <param name="packages"></param>
        /// <param name="setupVersion"></param>
        private void SetzeMSIPackageStatus(Installation aktuelleInstallation, List<Package> packages, Version setupVersion)
        {
            // Runs only when the installation lists MSI packages; each MSI info is matched by its
            // Typ, with the language-switch lookup as fallback.
            if (aktuelleInstallation.InstallierteMsiPackagesInfos?.Any() ?? false)
            {
                var packageInfos = aktuelleInstallation.InstallierteProdukteInfos;

                foreach (var packageInfo in aktuelleInstallation.InstallierteMsiPackagesInfos)
                {
                    // 1.  Versuche das entsprechende Package über ID zu finden
                    var package = packages.FirstOrDefault(x => x.Id == packageInfo.Typ);

                    // 2.  Versuche ein Sprachwechsel-Package für die vorhandene Sprachversion zu finden
                    if (package == null && IstSprachwechsel)
                    {
                        package = PackageHelper.FindeSprachwechselPackage(
                            aktuelleInstallation,
                            packages,
                            packageInfo.Typ,
                            Setupinformationen.Sprachversion.Kuerzel,
                            Methoden.Logging.Log);
                    }

                    if (package != null)
                    {
                        // The SQL instance name of the installation becomes the default instance
                        // name in the package's database settings.
                        if (package.DatenbankEinstellungen != null)
                        {
                            package.DatenbankEinstellungen.StandardInstanzname = aktuelleInstallation.SqlInstanzname;
                        }

                        package.AktuellerStatus = AktuellerStatus.NichtInstalliert;

                        // Outside uninstall the package starts as not installed, and
                        // SetzePackageStatus decides from the setup action whether it counts as
                        // installed.
                        if (AktuelleSetupAktion == SetupAktion.Deinstallieren)
                        {
                            package.AktuellerStatus = AktuellerStatus.Installiert;
                        }

                        var regKeys = package.RegistryKeys?.Select(x => x.Key);
                        // A product info matches when its Id is one of the package's registry key
                        // names; packages without registry keys get no info.
                        var info = regKeys == null ? null : packageInfos?.FirstOrDefault(x => regKeys.Contains(x.Id));

                        // The info changes only the display version. InstallierteVersion comes
                        // from the installation in both branches: its internal version when
                        // SuiteKeyName is set, and its plain version otherwise.
                        if (info == null)
                        {
                            package.InstallierteAnzeigeVersion = new Version(aktuelleInstallation.Version);
                            package.InstallierteVersion =
                                string.IsNullOrWhiteSpace(package.SuiteKeyName)
                                    ? new Version(aktuelleInstallation.Version)
                                    : new Version(aktuelleInstallation.InterneVersion ?? aktuelleInstallation.Version);
                        }
                        else
                        {
                            package.InstallierteAnzeigeVersion = new Version(info.Version);
                            package.InstallierteVersion =
                                string.IsNullOrWhiteSpace(package.SuiteKeyName)
                                    ? new Version(aktuelleInstallation.Version)
                                    : new Version(aktuelleInstallation.InterneVersion ?? aktuelleInstallation.Version);
                        }

                        SetzePackageStatus(package, aktuelleInstallation.Installationspfad, setupVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Setzt den Status der Mobil-Packages und der den alten Produkt-Setups zugewiesenen Packages
        /// </summary>
        /// <param name="aktuelleInstallation"></param>
        /// <param name="packages"></param>
        private void SetzeInnoSetupStatus(Installation aktuelleInstallation, List<Package> packages)
        {
            // Each product info of the old installation is applied to two groups. When the
            // installation is a single installation, it goes to all Mobil packages, so with
            // several infos the last one wins for them. It also goes to the first package whose
            // ZuweisungAlteProduktSetups lists the info's Id.
            foreach (var info in aktuelleInstallation.InstallierteProdukteInfos)
            {
                // Nur die einzelne Mobil-Installation beschreibt mit ihrem Eintrag die Mobil-Packages.
                foreach (var package in packages.Where(x => x.Art == "Mobil" && aktuelleInstallation.IstEinzelInstallation))
                {
                    package.AktuellerStatus = info.Installiert
                        ? AktuellerStatus.Installiert
                        : AktuellerStatus.NichtInstalliert;

                    package.GeplanterStatus = ErfuelltMindestVersion
                        ? GeplanterStatus.Installieren
                        : GeplanterStatus.Nichts;

                    package.InstallierteAnzeigeVersion = new Version(info.Version);
                    package.InstallierteVersion = new Version(info.Version);

                    // When the minimum version is not met, nothing is planned and Operation keeps
                    // its earlier value. Example: package 4.0 against installed 3.8 gives an
                    // update.
                    if (package.GeplanterStatus == GeplanterStatus.Installieren)
                    {
                        if (package.Version == package.InstallierteVersion)
                        {
                            package.Operation = GeplanteOperation.Nichts;
                        }

                        if (package.Version > package.InstallierteVersion)
                        {
                            package.Operation = GeplanteOperation.Update;
                        }

                        if (package.Version < package.InstallierteVersion)
                        {
                            package.Operation = GeplanteOperation.Downgrade;
                        }
                    }

                    package.InstallationsPfad = aktuelleInstallation.Installationspfad;
                }

                // setzt den Status von alten Packages auf den von neuen Packages für HotFixes usw.
                var zuordnung = packages.FirstOrDefault(x => x.ZuweisungAlteProduktSetups.Contains(info.Id));

                if (zuordnung != null)
                {
                    // Installed state and planned status follow the same rules as for the Mobil
                    // packages above.
                    zuordnung.AktuellerStatus = info.Installiert
                        ? AktuellerStatus.Installiert
                        : AktuellerStatus.NichtInstalliert;

                    zuordnung.GeplanterStatus = ErfuelltMindestVersion
                        ? GeplanterStatus.Installieren
                        : GeplanterStatus.Nichts;

                    zuordnung.InstallierteAnzeigeVersion = new Version(info.Version);
                    // Here the internal version is used when the info has no SuiteKeyName, and the
                    // plain version when it has one.
                    zuordnung.InstallierteVersion = string.IsNullOrWhiteSpace(info.SuiteKeyName)
                        ? new Version(info.InterneVersion ?? info.Version)
                        : new Version(info.Version);

                    if (zuordnung.GeplanterStatus == GeplanterStatus.Installieren)
                    {
                        // Assignments from old setups compare against the package's internal
                        // version, whereas the Mobil packages above compare against Version.
                        if (zuordnung.InterneVersion == zuordnung.InstallierteVersion)
                        {
                            zuordnung.Operation = GeplanteOperation.Nichts;
                        }

                        if (zuordnung.InterneVersion > zuordnung.InstallierteVersion)
                        {
                            zuordnung.Operation = GeplanteOperation.Update;
                        }

                        if (zuordnung.InterneVersion < zuordnung.InstallierteVersion)
                        {
                            zuordnung.Operation = GeplanteOperation.Downgrade;
                        }
                    }

                    zuordnung.InstallationsPfad = aktuelleInstallation.Installationspfad;
                }
            }
        }

        /// <summary>
        /// setzt den Status der Zip Packages
        /// </summary>
        /// <param name="aktuelleInstallation"></param>
        /// <param name="zipPackages"></param>
        private void SetzeEigenstaendigesPackageStatus(Installation aktuelleInstallation, List<Package> zipPackages)
        {
            // Product infos are searched first, and package infos only when no product info has
            // the Id; with several matches the count is logged and the first is used.
            zipPackages.ForEach(p =>
            {
                var infos = aktuelleInstallation.InstallierteProdukteInfos.Where(pi => pi.Id == p.Id).ToList();
                if (infos.Count == 0)
                {
                    infos = aktuelleInstallation.InstalliertePackagesInfos.Where(pi => pi.Id == p.Id).ToList();
                }

                if (infos.Count > 1)
                {
                    Methoden.Logging.Log($"Es wurden {infos.Count} Produkt-Infos für das Eigenständige Produkt \"{p.Id}\" gefunden (erwartet 0 oder 1).");
                }

                var info = infos.FirstOrDefault();

                if (info != null)
                {
                    p.InstallierteAnzeigeVersion = new Version(info.Version);
                    p.InstallierteVersion = new Version(info.InterneVersion);
                    p.AktuellerStatus = AktuellerStatus.Installiert;

                    if (!Version.TryParse(info.InterneVersion, out Version installierteInterneVersion))
                    {
                        installierteInterneVersion = new Version("0.0.0.0"); // Fallback (sollte aber nicht eintreten)
                    }

                    if (installierteInterneVersion > p.InterneVersion) //downgrade
                    {
                        p.Operation = GeplanteOperation.Downgrade;
                        p.GeplanterStatus = GeplanterStatus.Nichts;
                    }
                    else if (installierteInterneVersion < (p.InterneVersion ?? p.Version)) //update
                    {
                        p.Operation = GeplanteOperation.Update;
                        p.GeplanterStatus = GeplanterStatus.Installieren;
                    }
                    else //equal
                    {
                        p.Operation = GeplanteOperation.Nichts;
                        p.GeplanterStatus = GeplanterStatus.Reparieren;
                    }
                }
                else
                {
                    // Without any info the zip package is planned for a fresh install.
                    p.Operation = GeplanteOperation.Nichts;
                    p.GeplanterStatus = GeplanterStatus.Installieren;
                    p.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                }
            });
        }

        #endregion

        /// <summary>
        /// Stop Methode
        /// </summary>
        public override void EndEngine()
        {
            // Logs before the base class stops the engine.
            Methoden.Logging.Log("Sende Stop-Befehl an Engine..");

            base.EndEngine();
        }

        #region ivate

        /// <summary>
        /// Setzt tatsächliche Aktionen je Package und prüft auf Abhängigkeiten
        /// </summary>
        /// <param name="package"></param>
        /// <param name="installationspfad"></param>
        /// <param name="setupVersion"></param>
        private void SetzePackageStatus(Package package, ComparablePath installationspfad, Version setupVersion)
        {
            // Standalone installations are left as they are during uninstall; their status comes
            // from the earlier detection.
            if (package.IstEigenstaendigeInstallation && LaunchAction == LaunchAction.Uninstall)
            {
                return;
            }

            var packageVersion = !string.IsNullOrWhiteSpace(package.SuiteKeyName)
                ? package.Version
                : package.InterneVersion ?? package.Version;

            var interneVersion = packageVersion.Major == 0 ? setupVersion : packageVersion;

            // Packages with their own product instance compare against their own internal version,
            // or Version, even when its major is 0.
            if (package.EigeneProduktInstanz != null)
            {
                interneVersion = package.InterneVersion ?? package.Version; // Sonderbehandlung Eigenstaändige Package Setups (Behandlung findet im EIGenständigen SEtup statt)
            }

            // sekundärer Versionsvergleich für die deinstallierten Produkte
            if (package.InstallierteVersion == interneVersion)
            {
                package.Operation = GeplanteOperation.Nichts;
            }
            // For two set versions exactly one of the three comparisons matches, so Operation is
            // overwritten here.
            if (package.InstallierteVersion > interneVersion)
            {
                package.Operation = GeplanteOperation.Downgrade;
            }
            if (package.InstallierteVersion < interneVersion)
            {
                package.Operation = GeplanteOperation.Update;
            }

            // A planned uninstall sets Operation to nothing, whatever the comparison found.
            if (package.GeplanterStatus == GeplanterStatus.Deinstallieren)
            {
                package.Operation = GeplanteOperation.Nichts;
            }

            //Package Installationsoption festlegen
            switch (AktuelleSetupAktion)
            {
                // On update, installed packages and packages needing an update are installed, and
                // others get nothing. Repair marks every package reaching this point as installed
                // and repaired. Uninstall removes only installed packages. A plain install leaves
                // GeplanterStatus as it was.
                case SetupAktion.Aktualisieren:
                    package.GeplanterStatus = package.AktuellerStatus == AktuellerStatus.Installiert || package.Operation == GeplanteOperation.Update 
                        ? GeplanterStatus.Installieren
                        : GeplanterStatus.Nichts;
                    break;
                case SetupAktion.Reparieren:
                    package.AktuellerStatus = AktuellerStatus.Installiert;
                    package.GeplanterStatus = GeplanterStatus.Reparieren;
                    break;
                case SetupAktion.Deinstallieren:
                    package.GeplanterStatus = package.AktuellerStatus == AktuellerStatus.Installiert
                        ? GeplanterStatus.Deinstallieren
                        : GeplanterStatus.Nichts;
                    break;
            }

            //Installationsoption an die Features übergeben
            if (LaunchAction == LaunchAction.Install)
            {
                package.Features.ForEach(feature =>
                {
                    // Features take over the package's planned status only on install and only
                    // when the package itself is not an update; the condition is the same for
                    // every feature.
                    if (package.Operation != GeplanteOperation.Update)
                    {
                        feature.GeplanterStatus = package.GeplanterStatus;
                    }
                });
            }

            //Package- ImmerInstallieren beachten!
            if (LaunchAction != LaunchAction.Uninstall)
            {
                // ImmerInstallieren overrides everything above except on uninstall. The 64-bit
                // check after it runs last and overrides even this on a 32-bit system.
                if (package.ImmerInstallieren)
                {
                    package.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                    package.GeplanterStatus = GeplanterStatus.Installieren;
                }
            }

            //Package-Optionen Nur für 64Bit beachten!
            if (package.Nur64Bit && !Environment.Is64BitOperatingSystem)
            {
                package.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                package.GeplanterStatus = GeplanterStatus.Nichts;
            }

            //Installationspfad der neuen Version für die Packages setzen
            package.InstallationsPfad = installationspfad;
        }

        #endregion
    }
}
