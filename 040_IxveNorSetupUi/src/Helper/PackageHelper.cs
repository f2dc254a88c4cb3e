/*
 * Writes the setup information file and its database record, finds language-switch packages, runs
 * the functions a package declares for each install or uninstall phase, and walks package trees by
 * planned status. Both information builders compute the path
 * <target>/Setup/Setupinformationen.info, delete any file already there and pass the result to
 * SerialisiereInstallationsinformationen. That method stores the XML inside a zip archive, and
 * then FileDatabase.SaveInstallationsinformationen records the same model. The four phase wrappers
 * all route to one private dispatcher that filters and runs the declared functions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IxveNor.Setup.Share;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Helper.Funktionen;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Models;

namespace IxveNor.Setup.Ui.Helper
{
    public static class PackageHelper
    {
        /// <summary>
        /// Builds the information for a package with its own product instance from scratch, with no
        /// merge of an existing file. package.EigeneProduktInstanz is dereferenced without a check,
        /// so it must be set. Both AppDataPfad and Installationspfad take
        /// package.InstallationsPfad.
        /// </summary>
        public static void ErstelleInstallationsinformationenFuerEigenständigeInstanz(this Engine engine, Package package, ComparablePath zielordner)
        {
            // The null-conditional makes the whole chain null when zielordner is null, so no
            // Combine runs on a null path.
            var installationsInformationenPfad = zielordner?.Combine("Setup").Combine("Setupinformationen.info");
            engine.Methoden.Logging.Log($"Erzeuge Setupinformationsdatei: {installationsInformationenPfad}");

            // An old file is deleted rather than read, so entries from an earlier installation are
            // dropped.
            if (engine.Methoden.FileSystem.Exists(installationsInformationenPfad))
            {
                engine.Methoden.FileSystem.Delete(installationsInformationenPfad);
            }

            var eigenstaendigeSuitePackages = EigeneProduktinstanzHelper.HoleZugehoerigePackagesWennEigeneProduktinstanz(package);

            var installationsinformationen = new Installationsinformationen
            {
                AppDataPfad = package.InstallationsPfad,
                Installationspfad = package.InstallationsPfad,
                InstallierteEigenstaendigeSuite = true,
                DeinstallierteEigenstaendigeSuite = package.EigeneProduktInstanz.Deinstallierbar,
                Instanznummer = package.EigeneProduktInstanz.SuiteName,
                Installationsdatum = DateTime.Now,
                Version = package.Version.ToString(),
                IstEinzelInstallation = engine.Setupinformationen.IstEinzelInstallation,
                EinzelInstallationsName = engine.Setupinformationen.EinzelInstallationsName,
                OffeneProzessePruefen = engine.Setupinformationen.OffeneProzessePruefen,
                KopiereSetupExeBeiServerinstallation = engine.Setupinformationen.KopiereSetupExeBeiServerinstallation,
                PackageInformationen = eigenstaendigeSuitePackages
                .Select(x =>
                {
                    // The version falls back from the declared version to the installed version,
                    // then to the setup version. For example, a package with no Version but
                    // InstallierteVersion 2.1 is recorded as 2.1, and that is also its internal
                    // version unless InterneVersion is set.
                    var version = x.Version ?? x.InstallierteVersion ?? engine.Setupinformationen.Version;
                    var interneVersion = x.InterneVersion ?? version;

                    // Every entry here is marked installed. Created files and registry values are
                    // looked up by package Id, with empty collections when the engine recorded
                    // none. Both path arguments use the package path, or zielordner when that
                    // path's normalized form is blank.
                    return new PackageInfo(x.Id, version, true, x.IstWaehlbaresProdukt || x.IstFeature,
                        engine.AngelegteDateien.ContainsKey(x.Id) ? engine.AngelegteDateien[x.Id] : new ConcurrentBag<ComparablePath>(),
                        engine.AngelegteRegistryValues.ContainsKey(x.Id) ? engine.AngelegteRegistryValues[x.Id] : new List<RegistryValue>(),
                        string.IsNullOrWhiteSpace(package.InstallationsPfad?.NormalizedPath) ? zielordner : package.InstallationsPfad, string.IsNullOrWhiteSpace(package.InstallationsPfad?.NormalizedPath) ? zielordner : package.InstallationsPfad,
                        interneVersion);
                })
                .ToList()
            };

            // The file is written first and the database record second. A failed serialization is
            // only logged, so the database save still runs.
            SerialisiereInstallationsinformationen(installationsinformationen, engine, installationsInformationenPfad);

            engine.Methoden.FileDatabase.SaveInstallationsinformationen(installationsinformationen, engine.Icons, eigenstaendigeSuitePackages, engine.Setupinformationen.Packages,
                engine.Methoden.Logging);
        }

        /// <summary>
        /// Merges the current packages into an existing information file when one loads. Otherwise
        /// it builds a new model. bereitsInstalliert is asked per package Id whether it counts as
        /// installed.
        /// </summary>
        public static void ErstelleInstallationsinformationen(this Engine engine, List<Package> packages, ComparablePath zielordner, Func<string, bool> bereitsInstalliert)
        {
            var installationsInformationenPfad = zielordner?.Combine("Setup").Combine("Setupinformationen.info");
            engine.Methoden.Logging.Log($"Erzeuge Setupinformationsdatei: {installationsInformationenPfad}");

            Installationsinformationen installationsinformationen = null;

            if (engine.Methoden.FileSystem.Exists(installationsInformationenPfad))
            {
                // If loading returns null, the merge is skipped. The file is still deleted at the
                // end of this block, and a new model is built below.
                installationsinformationen = InstallationsHelper.LadeInstallationsinformationen(engine, installationsInformationenPfad);
                if (installationsinformationen != null)
                {
                    // The target paths are always overwritten, so a moved installation gets the
                    // new folder and its derived AppData path.
                    installationsinformationen.Installationspfad = zielordner;
                    installationsinformationen.AppDataPfad = engine.Methoden.GetAppDataPath(zielordner);
                    foreach (var package in packages)
                    {
                        // An old entry is found in this order: the same Id, then the Id this
                        // package replaces, then any Id it changes type from. So a package B with
                        // ReplacesPackageWithId "A" removes entry A and adds B.
                        var altesPackage = installationsinformationen.PackageInformationen.FirstOrDefault(x => x.Id == package.Id);

                        if (altesPackage == null && !string.IsNullOrEmpty(package.ReplacesPackageWithId))
                        {
                            altesPackage = installationsinformationen.PackageInformationen
                                .FirstOrDefault(x => x.Id == package.ReplacesPackageWithId);
                        }

                        // Typwechsel is enumerated without a null check, so it must be an empty
                        // collection rather than null when there are no type changes.
                        if (altesPackage == null && package.Typwechsel.Any())
                        {
                            var wechselVon = package.Typwechsel.Select(y => y.Von);
                            altesPackage = installationsinformationen.PackageInformationen
                                .FirstOrDefault(x => wechselVon.Contains(x.Id));
                        }

                        var version = package.Version ?? package.InstallierteVersion ?? engine.Setupinformationen.Version;
                        var interneVersion = package.InterneVersion ?? version;

                        // A package counts as installed if the callback says so or its current
                        // status is Installiert. Either source is enough.
                        var neuesPackage = new PackageInfo(package.Id, version, bereitsInstalliert(package.Id) || package.AktuellerStatus == AktuellerStatus.Installiert,
                            package.IstWaehlbaresProdukt || package.IstFeature,
                            engine.AngelegteDateien.ContainsKey(package.Id) ? engine.AngelegteDateien[package.Id] : new ConcurrentBag<ComparablePath>(),
                            engine.AngelegteRegistryValues.ContainsKey(package.Id) ? engine.AngelegteRegistryValues[package.Id] : new List<RegistryValue>(),
                            installationsinformationen.Installationspfad, installationsinformationen.AppDataPfad, interneVersion);

                        // The matched old entry is removed and the new one appended. A package
                        // with no match is simply added.
                        if (altesPackage != null)
                        {
                            installationsinformationen.PackageInformationen?.Remove(altesPackage);
                        }

                        installationsinformationen.PackageInformationen.Add(neuesPackage);
                    }

                    // Files without this flag take the engine's value here, so the .Value read in
                    // the next condition always has a value.
                    if (!installationsinformationen.IstUnabhaengigesSetup.HasValue)
                    {
                        installationsinformationen.IstUnabhaengigesSetup = engine.Setupinformationen.IstUnabhaengigesSetup;
                    }

                    // This skips the update only when the engine runs an independent setup and the
                    // existing file is not independent. For example, engine true and file false
                    // keeps the old version and options, and only the package list changes. Every
                    // other combination overwrites them with the engine's settings.
                    if (!engine.Setupinformationen.IstUnabhaengigesSetup || (engine.Setupinformationen.IstUnabhaengigesSetup && installationsinformationen.IstUnabhaengigesSetup.Value))
                    {
                        installationsinformationen.Version = engine.Setupinformationen.Version.ToString();
                        installationsinformationen.DesktopIconsErstellen = engine.Installationsoptionen.SollDesktopSymboleErstellen;
                        installationsinformationen.ComServerRegistrieren = engine.Installationsoptionen.SollComServerRegistrieren;
                        installationsinformationen.StartMenuIconsErstellen = engine.Installationsoptionen.SollStartMenueEintragErstellen;
                        installationsinformationen.UnterstuetzteElsterVersion = engine.Setupinformationen.UnterstuetzteElsterVersion;
                        installationsinformationen.StandardXmlVersion = engine.Setupinformationen.StandardXmlVersion;
                        installationsinformationen.IstUnabhaengigesSetup = engine.Setupinformationen.IstUnabhaengigesSetup;
                        installationsinformationen.IstEinzelInstallation = engine.Setupinformationen.IstEinzelInstallation;
                        installationsinformationen.EinzelInstallationsName = engine.Setupinformationen.EinzelInstallationsName;
                        installationsinformationen.OffeneProzessePruefen = engine.Setupinformationen.OffeneProzessePruefen;
                        installationsinformationen.KopiereSetupExeBeiServerinstallation = engine.Setupinformationen.KopiereSetupExeBeiServerinstallation;
                    }
                }

                // The file is removed whether the load succeeded or not. It is rewritten below
                // only when there are package entries.
                engine.Methoden.FileSystem.Delete(installationsInformationenPfad);
            }

            // Reached when no file existed or the existing one could not be loaded.
            if (installationsinformationen == null)
            {
                var instanzlos = false;
                // instanzlos stays false unless the instance-less suite option is set. Then it is
                // true when the first own-instance package, or its instance, is missing, or when
                // that instance is uninstallable.
                if (engine.Installationsoptionen.InstanzloseSuite)
                {
                    var eigenstaendigeSuitePackage = engine.PackagesMitEigenerProduktInstanz.FirstOrDefault();
                    instanzlos = eigenstaendigeSuitePackage?.EigeneProduktInstanz == null || eigenstaendigeSuitePackage.EigeneProduktInstanz.Deinstallierbar;
                }

                var unterstuetzteElsterVersion = engine.Setupinformationen.UnterstuetzteElsterVersion;
                // An empty Elster version becomes new Version(), which is 0.0. A non-empty string
                // must parse, or the Version constructor throws.
                var elsterVersion = string.IsNullOrEmpty(unterstuetzteElsterVersion) ? new Version() : new Version(unterstuetzteElsterVersion);
                installationsinformationen = new Installationsinformationen(engine.Installationsoptionen, engine.Setupinformationen.Version, elsterVersion,
                    engine.Setupinformationen.Sprachversion.Kuerzel,
                    engine.Setupinformationen.StandardXmlVersion, engine.AngelegteDateien, engine.AngelegteRegistryValues, packages, bereitsInstalliert)
                {
                    IstUnabhaengigesSetup = engine.Setupinformationen.IstUnabhaengigesSetup,
                    InstallierteEigenstaendigeSuite = engine.Installationsoptionen.InstanzloseSuite,
                    DeinstallierteEigenstaendigeSuite = instanzlos,
                    IstEinzelInstallation = engine.Setupinformationen.IstEinzelInstallation,
                    EinzelInstallationsName = engine.Setupinformationen.EinzelInstallationsName,
                    OffeneProzessePruefen = engine.Setupinformationen.OffeneProzessePruefen,
                    KopiereSetupExeBeiServerinstallation = engine.Setupinformationen.KopiereSetupExeBeiServerinstallation
                };
            }

            // With no package entries, no file is written; the old one is already deleted. The
            // database save below still runs.
            if (installationsinformationen.PackageInformationen.Any())
            {
                SerialisiereInstallationsinformationen(installationsinformationen, engine, installationsInformationenPfad);
            }

            engine.Methoden.FileDatabase.SaveInstallationsinformationen(installationsinformationen, engine.Icons, packages, engine.Setupinformationen.Packages,
                engine.Methoden.Logging);
        }

        /// <summary>
        /// Returns null when no package has the derived name, after logging a warning.
        /// aktuelleInstallation is used only for the log message.
        /// </summary>
        public static Package FindeSprachwechselPackage(this Installation aktuelleInstallation, List<Package> packages, string urspruenglichePackageId, string setupSprachversion,
            Action<string> logging)
        {
            // Die Packages für Sprachwechsel heißen exakt gleich, wie die eigentlichen Packages mit dem Unterschied, dass das letzte Element (Sprachversion)
            // des Package-Namen entfernt u. durch das Sprachkulturkürzel ersetzt wird, in das der Benutzer wechseln möchte.
            logging($"Suche Package für Sprachumwandlung von {aktuelleInstallation.Sprachversion} nach {setupSprachversion} für {urspruenglichePackageId}");
            var alternativerName = HoleSprachwechselPackageName(urspruenglichePackageId, setupSprachversion);
            var alternativesPackage = packages.FirstOrDefault(x => x.Id == alternativerName);

            logging(alternativesPackage == null
                ? $"ACHTUNG: Es konnte kein Package für die Sprachumwandlung gefunden werden: {alternativerName} ist nicht vorhanden."
                : $"Package für Umwandlung gefunden: {alternativesPackage.Id}");

            return alternativesPackage;
        }

        /// <summary>
        /// Replaces the last underscore-separated segment with the language code. For example,
        /// "Produkt_Basis_de-DE" with "en-US" gives "Produkt_Basis_en-US". An Id without
        /// underscores, such as "Produkt", gives "_en-US".
        /// </summary>
        public static string HoleSprachwechselPackageName(string urspruenglichePackageId, string setupSprachversion)
        {
            var urspruenglichePackageIdTeile = urspruenglichePackageId.Split('_');
            var alternativerName = string.Join("_", urspruenglichePackageIdTeile.Take(urspruenglichePackageIdTeile.Length - 1)) + $"_{setupSprachversion}";

            return alternativerName;
        }

        /// <summary>
        /// In the four wrappers, the first flag selects before (true) or after (false), and the
        /// second selects installation (true) or uninstallation (false).
        /// </summary>
        public static void FuehreInstallationsFunktionenVorDerInstallationAus(this Package package, Engine engine, Action installationsAbbruch, Action<string, string> addProtokoll)
        {
            FuehreFunktionenAus(package, engine, installationsAbbruch, true, true, addProtokoll);
        }

        public static void FuehreInstallationsFunktionenNachDerInstallationAus(this Package package, Engine engine, Action installationsAbbruch, Action<string, string> addProtokoll)
        {
            FuehreFunktionenAus(package, engine, installationsAbbruch, false, true, addProtokoll);
        }

        public static void FuehreInstallationsFunktionenVorDerDeinstallationAus(this Package package, Engine engine, Action installationsAbbruch, Action<string, string> addProtokoll)
        {
            FuehreFunktionenAus(package, engine, installationsAbbruch, true, false, addProtokoll);
        }

        public static void FuehreInstallationsFunktionenNachDerDeinstallationAus(this Package package, Engine engine, Action installationsAbbruch, Action<string, string> addProtokoll)
        {
            FuehreFunktionenAus(package, engine, installationsAbbruch, false, false, addProtokoll);
        }

        /// <summary>
        /// The directory is created outside the try block, so a failure there propagates to the
        /// caller. Errors during serialization or zipping are only logged and not rethrown.
        /// </summary>
        public static void SerialisiereInstallationsinformationen(Installationsinformationen model, Engine engine, ComparablePath pfad)
        {
            engine.Methoden.FileSystem.DirectoryCreate(pfad?.GetDirectoryName(), false);

            try
            {
                var serializer = new XmlSerializer(model.GetType());
                using (var installationsinformationenStream = new MemoryStream())
                {
                    // Umwandeln der im Modell ComparablePaths in Strings, da ComparablePaths nicht serialisierbar sind
                    model.InstallationspfadAsString = model.Installationspfad?.NormalizedPath;
                    model.AppDataPfadAsString = model.AppDataPfad?.NormalizedPath;

                    serializer.Serialize(installationsinformationenStream, model);
                    // The stream is rewound after serializing. Otherwise the archive entry would
                    // be read from the end of the stream and stay empty.
                    installationsinformationenStream.Position = 0;

                    using (IArchiveFile zipArchive = engine.Methoden.Zip.CreateZipArchive())
                    {
                        // The saved file is a zip archive with one XML entry. The entry has the
                        // same name as the file itself.
                        zipArchive.AddEntry("Setupinformationen.info", installationsinformationenStream);
                        zipArchive.Save(pfad);
                    }
                }
            }
            catch (Exception e)
            {
                engine.Methoden.Logging.Exception($"Fehler beim Serialisieren von Model Typ \"{model.GetType()}\": {e.Message}", e);
            }
        }

        /// <summary>
        /// Collects all function lists of the package, keeps those matching the phase, and runs
        /// them in collected order: the general list first, then each typed list in the
        /// concatenation order. If package.Funktionen is null, the null-conditional makes the whole
        /// chain null, and nothing runs.
        /// </summary>
        private static void FuehreFunktionenAus(this Package package, Engine engine, Action installationsAbbruch, bool istVorStart, bool istInstallation,
            Action<string, string> addProtokoll)
        {
            engine.Methoden.Logging.Log("Sammle Funktionen");
            var funktionen = package.Funktionen?.Concat(package.FuehreDateiAus)
                .Concat(package.RegistriereAssembly)
                .Concat(package.WindowsServiceAktionen)
                .Concat(package.RegistriereDll)
                .Concat(package.DeregistriereDll)
                .Concat(package.PruefeXmlVersion)
                .Concat(package.EntferneOrdner)
                .Concat(package.EntferneDatei).ToList();

            // Both filters apply together. For example, the after-uninstall wrapper keeps only
            // functions with Danach and BeiDeinstallation set.
            funktionen = istVorStart ? funktionen?.Where(x => x.Davor).ToList() : funktionen?.Where(x => x.Danach).ToList();
            funktionen = istInstallation ? funktionen?.Where(x => x.BeiInstallation).ToList() : funktionen?.Where(x => x.BeiDeinstallation).ToList();

            if (funktionen == null || !funktionen.Any())
            {
                engine.Methoden.Logging.Log("Keine Funktionen zum Ausführen vorhanden");
                return;
            }

            foreach (var funktion in funktionen)
            {
                engine.Methoden.Logging.Log($"Führe Funktion aus -> Typ: {funktion.Name}");

                // Dispatch goes by Name. The type pattern in each case means a function whose Name
                // and runtime type disagree is skipped without a message.
                switch (funktion.Name)
                {
                    case SetupFunktionen.EntferneDatei:
                        if (funktion is EntferneDatei entferneDatei)
                        {
                            SetupFunktionenHelper.EntferneDatei(entferneDatei, package, engine);
                        }
                        break;
                    case SetupFunktionen.FuehreDateiAus:
                        if (funktion is FuehreDateiAus fuehreDateiAus)
                        {
                            SetupFunktionenHelper.FuehreDateiAus(fuehreDateiAus, package, engine);
                        }
                        break;
                    case SetupFunktionen.RegistriereAssembly:
                        if (funktion is RegistriereAssembly registriereAssembly)
                        {
                            SetupFunktionenHelper.RegistriereAssembly(registriereAssembly, package, engine);
                        }
                        break;
                    case SetupFunktionen.WindowsService:
                        if (funktion is WindowsServiceAktion windowsServiceAktion)
                        {
                            SetupFunktionenHelper.WindowsServiceAktion(windowsServiceAktion, engine);
                        }
                        break;
                    case SetupFunktionen.RegistriereDll:
                        if (funktion is RegistriereDll registriereDll)
                        {
                            SetupFunktionenHelper.RegistriereDll(registriereDll, engine, package);
                        }
                        break;
                    case SetupFunktionen.DeregistriereDll:
                        if (funktion is DeregistriereDll deregistriereDll)
                        {
                            SetupFunktionenHelper.DeregistriereDll(deregistriereDll, engine, package);
                        }
                        break;
                    case SetupFunktionen.EntferneOrdner:
                        if (funktion is EntferneOrdner entferneOrdner)
                        {
                            SetupFunktionenHelper.EntferneOrdner(entferneOrdner, engine, package);
                        }
                        break;
                    case SetupFunktionen.PruefeXmlVersion:
                        // A failed XML version check calls the abort callback, but the loop itself
                        // continues with the remaining functions.
                        if (!SetupFunktionenHelper.PruefeXmlVersion(funktion as PruefeXmlVersion, engine, addProtokoll))
                        {
                            installationsAbbruch();
                        }
                        break;
                    default:
                        // Names without a dedicated case go to the generic helper by name only,
                        // without the package.
                        SetupFunktionenHelper.FuehreFunktionAus(funktion.Name, engine);
                        break;
                }
            }
        }

        /// <summary>
        /// Resets planned status, current status and operation on packages without their own
        /// product instance, then recurses into their features. A null list returns at once, which
        /// also ends the recursion at leaves with null Features.
        /// </summary>
        public static void ResetStatus(this List<Package> packages)
        {
            if (packages == null)
            {
                return;
            }

            var visiblePackages = packages.Where(x => x.EigeneProduktInstanz == null).ToList();
            foreach (var package in visiblePackages)
            {
                package.GeplanterStatus = GeplanterStatus.Nichts;
                package.AktuellerStatus = AktuellerStatus.NichtInstalliert;
                package.Operation = GeplanteOperation.Nichts;
                package.Features.ResetStatus();
            }
        }

        /// <summary>
        /// Repairs count as installations, so packages planned for Reparieren are returned too.
        /// </summary>
        public static List<Package> ZuInstallieren(this List<Package> packages, bool allePackages = false)
        {
            return packages.PackagesMitGeplantemStatus(allePackages, GeplanterStatus.Installieren, GeplanterStatus.Reparieren);
        }

        public static List<Package> ZuDeinstallieren(this List<Package> packages, bool allePackages = false)
        {
            return packages.PackagesMitGeplantemStatus(allePackages, GeplanterStatus.Deinstallieren);
        }

        /// <summary>
        /// default(GeplanterStatus) is the enum member with value zero.
        /// </summary>
        public static List<Package> OhneAktion(this List<Package> packages, bool allePackages = false)
        {
            return packages.PackagesMitGeplantemStatus(allePackages, default(GeplanterStatus));
        }

        /// <summary>
        /// Walks packages sorted by Position, depth first. Each package is added if its status
        /// matches, then its features are walked recursively, and with allePackages its required
        /// packages are walked too. Requires are always searched with allePackages true at every
        /// deeper level. Features and Requires are not null-checked here, so they must be non-null
        /// lists.
        /// </summary>
        private static List<Package> PackagesMitGeplantemStatus(this List<Package> packages, bool allePackages = false, params GeplanterStatus[] status)
        {
            var packagesMitGeplantemStatusUnsortiert = new List<Package>();
            foreach (var package in packages.OrderBy(x => x.Position))
            {
                if (status.Contains(package.GeplanterStatus))
                {
                    packagesMitGeplantemStatusUnsortiert.Add(package);
                }

                packagesMitGeplantemStatusUnsortiert.AddRange(package.Features.PackagesMitGeplantemStatus(allePackages, status));

                if (allePackages)
                {
                    packagesMitGeplantemStatusUnsortiert.AddRange(package.Requires.PackagesMitGeplantemStatus(true, status));
                }
            }

            var returnList = new List<Package>();
            // Removes duplicates by Id and keeps the first occurrence. A package reached both as a
            // requirement and as a top-level entry therefore appears where it was first met in the
            // walk.
            packagesMitGeplantemStatusUnsortiert.ForEach(package =>
            {
                if (returnList.All(p => p.Id != package.Id))
                {
                    returnList.Add(package);
                }
            });

            return returnList;
        }

        /// <summary>
        /// Flattens packages and their features pre-order, with each package followed by its whole
        /// feature subtree. The result is neither sorted nor de-duplicated, and a null list yields
        /// an empty list.
        /// </summary>
        public static List<Package> AllePackagesUndFeatures(this List<Package> packages)
        {
            var returnList = new List<Package>();
            if (packages == null)
            {
                return returnList;
            }

            foreach (var package in packages)
            {
                returnList.Add(package);
                returnList.AddRange(AllePackagesUndFeatures(package.Features));
            }

            return returnList;
        }

        /// <summary>
        /// Same pre-order flattening as above, but along Requires instead of Features. Duplicates
        /// are kept, so a package required by two others appears twice.
        /// </summary>
        public static List<Package> AlleRequiredPackages(this List<Package> packages)
        {
            var returnList = new List<Package>();
            if (packages == null)
            {
                return returnList;
            }

            foreach (var package in packages)
            {
                returnList.Add(package);
                returnList.AddRange(AlleRequiredPackages(package.Requires));
            }

            return returnList;
        }
    }
}
