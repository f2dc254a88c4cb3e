/*
 * Drives the install steps of the setup UI. It loads saved install information from a zip,
 * installs packages and their prerequisites, required packages and features, writes registry
 * values, unpacks archive packages through a background worker, creates shortcuts, and runs
 * external .exe or .msi installers. InstalliereProdukt is the main path: it calls the other
 * helpers in a fixed order and checks the cancel callback between steps. Created registry values
 * and files are recorded per package id in the Engine's AngelegteRegistryValues and
 * AngelegteDateien collections. Most work goes through engine.Methoden, and TestMode skips the
 * real writes and process starts while the logging still runs.
 */
using IWshRuntimeLibrary;
using Microsoft.Win32;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Shortcut = IxveNor.Setup.Share.Models.Packages.Shortcut;

namespace IxveNor.Setup.Ui.Helper
{
    public static class InstallationsHelper
    {
        /// <summary>
        /// Unattend-style GlobalizationServices XML for the current user, with the locale name put
        /// in at {0} by string.Format in SetzeSystemSprache. Any literal brace added to this text
        /// would have to be doubled, or Format throws.
        /// </summary>
        private const string SprachVorlage = "<gs:GlobalizationServices xmlns:gs=\"urn:longhornGlobalizationUnattend\">\r\n              <gs:UserList>\r\n                <gs:User UserID=\"Current\" />\r\n              </gs:UserList>\r\n              <gs:UserLocale>\r\n                <gs:Locale Name=\"{0}\" SetAsCurrent=\"true\" />\r\n              </gs:UserLocale>\r\n            </gs:GlobalizationServices>";
        /// <summary>
        /// Reads the first entry of the given zip as XML-serialized Installationsinformationen.
        /// Returns null when the archive has no entries. The archive is disposed before the result
        /// is returned.
        /// </summary>
        public static Installationsinformationen LadeInstallationsinformationen(this Engine engine, ComparablePath infoDatei)
        {
            using (IArchiveFile zip = engine.Methoden.Zip.OpenZipArchvie(infoDatei, engine.Methoden.Logging))
            {
                IArchivEntry entry = zip.Entries.FirstOrDefault();
                if (entry != null)
                {
                    XmlSerializer xml = new XmlSerializer(typeof(Installationsinformationen));
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // Extract leaves the stream position at the end, so the Seek back to 0 is
                        // needed before the serializer can read anything.
                        entry.Extract(stream);
                        stream.Seek(0, SeekOrigin.Begin);
                        Installationsinformationen info = (Installationsinformationen)xml.Deserialize(stream);
                        // The serializer only fills the string forms of the paths, so both
                        // ComparablePath properties are rebuilt from them here. They would stay
                        // unset otherwise.
                        info.AppDataPfad = new ComparablePath(info.AppDataPfadAsString);
                        info.Installationspfad = new ComparablePath(info.InstallationspfadAsString);
                        return info;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Installs a list of packages in order and reports one combined result whose Erfolgreich
        /// stays true only while every package succeeds. Zip packages go to installiereArchiv and
        /// Exe packages to installiereExe. Any other type is only logged, with no reaktion call. An
        /// exception in one package marks the whole result as failed, and the loop goes on with the
        /// next package.
        /// </summary>
        public static Installationsergebnis InstallierePackages(IExternalMethods methoden, List<Package> packages, bool still, Action<Installationsergebnis, ILogging> reaktion,
            Func<Package, bool, Installationsergebnis> installiereArchiv, Func<Package, Installationsergebnis> installiereExe, bool istTestMode)
        {
            Installationsergebnis ergebnis = new Installationsergebnis(true, still, true);
            // A null list counts as success, so callers such as InstalliereProdukt can pass
            // optional Requires or Features lists without checking them.
            if (packages == null)
            {
                return new Installationsergebnis(true, still, true);
            }

            //Installation von Archiven
            foreach (Package package in packages)
            {
                try
                {
                    methoden.Logging.Log($"Starte Package: {package.Art}");
                    List<ComparablePath> fileChanges = new List<ComparablePath>();
                    FileSystemWatcher watcher = null;
                    methoden.Logging.Log("Erstelle Watcher für Package");
                    // Outside test mode, a watcher on the current working directory records every
                    // file or directory created while this package installs. Those paths are
                    // deleted again once the package is done. By default FileSystemWatcher sees
                    // only the top level of that directory, not subdirectories.
                    if (!istTestMode)
                    {
                        watcher = new FileSystemWatcher(Directory.GetCurrentDirectory());
                        watcher.Created += (sender, e) => { fileChanges.Add(new ComparablePath(e.FullPath)); };
                        watcher.EnableRaisingEvents = true;
                        methoden.Logging.Log("Watcher erstellt");
                    }
                    else
                    {
                        methoden.Logging.Log("Watcher wird in Testmodus nicht erstellt");
                    }

                    methoden.Logging.Log("Ermittle Package-Typ");
                    switch (package.Type)
                    {
                        case PaketTyp.Zip:
                            methoden.Logging.Log("Package ist Archiv");
                            var archivErgebnis = installiereArchiv(package, still);
                            // A null result from the archive callback is turned into a failed
                            // result, so the AND below and the reaktion call always get an object.
                            if (archivErgebnis == null)
                            {
                                methoden.Logging.Log("Ergebnis des Packages war null");
                                archivErgebnis = new Installationsergebnis(package, false, false, false);
                            }
                            // Success is combined with AND. For example, three packages reporting
                            // true, false, true leave Erfolgreich false from the second one
                            // onward.
                            ergebnis.Erfolgreich = ergebnis.Erfolgreich && archivErgebnis.Erfolgreich;
                            methoden.Logging.Log("Package Status: " + ergebnis.Erfolgreich);
                            reaktion(archivErgebnis, methoden.Logging);
                            break;
                        case PaketTyp.Exe:
                            methoden.Logging.Log("Package ist Exe");
                            Installationsergebnis exeErgebnis = installiereExe(package);
                            ergebnis.Erfolgreich = ergebnis.Erfolgreich && exeErgebnis.Erfolgreich;
                            methoden.Logging.Log("Package Status: " + ergebnis.Erfolgreich);
                            reaktion(exeErgebnis, methoden.Logging);
                            break;
                    }

                    methoden.Logging.Log("Entferne Watcher für Package");
                    if (!istTestMode)
                    {
                        // The watcher is disposed before the cleanup, so deletions made below are
                        // not recorded as new creations.
                        watcher?.Dispose();

                        if (fileChanges.Any())
                        {
                            // Reversed so the newest entries go first. Anything created inside a
                            // recorded directory is removed before the directory itself, e.g.
                            // created "tmp" then "tmp\\a" deletes "tmp\\a" first.
                            fileChanges.Reverse();
                            fileChanges.ForEach(path =>
                            {
                                if (methoden.FileSystem.DirectoryExists(path))
                                {
                                    methoden.FileSystem.DirectoryDelete(path, methoden.Logging.Exception);
                                }
                                else if (methoden.FileSystem.Exists(path))
                                {
                                    methoden.FileSystem.Delete(path, methoden.Logging.Exception);
                                }
                            });
                        }

                        methoden.Logging.Log("Watcher entfernt");
                    }
                    else
                    {
                        methoden.Logging.Log("Watcher wird in Testmodus nicht entfernt");
                    }

                    methoden.Logging.Log("Bearbeitung des Packages abgeschlossen");
                }
                catch (Exception ex)
                {
                    methoden.Logging.Exception("Fehler beim durchlauf der Packages", ex);
                    ergebnis.Erfolgreich = false;
                }
            }

            return ergebnis;
        }
        /// <summary>
        /// Full install of one product. It skips the product if already installed, installs missing
        /// prerequisites, then Requires, pre-install actions, registry values, the archive content,
        /// the own-instance information, shortcuts, the INI file, post-install actions and finally
        /// Features. After each step it returns a failed result if installationAbgebrochen reports
        /// a cancel. Every sub-result is ANDed into ergebnis and mirrored into
        /// package.InstallationErfolgreich. Any exception not caught inside a step is logged, and a
        /// failed result is returned.
        /// </summary>
        public static Installationsergebnis InstalliereProdukt(this Package package, Engine engine,
                                                               List<XmlVariable> setupVariablen,
                                                               BackgroundWorker worker,
                                                               bool still,
                                                               Action<string, string> addProtokoll,
                                                               Action<Installationsergebnis, ILogging> reaktion,
                                                               Func<Package, bool, Installationsergebnis> installiereArchiv,
                                                               Func<Package, Installationsergebnis> installiereExe,
                                                               Action ueberspringeDatei,
                                                               Action<string> logging,
                                                               Action<string, Exception> logException,
                                                               Action automatischerInstallationsabbruch,
                                                               Action manuellerInstallationsabbruch,
                                                               Func<bool> installationAbgebrochen,
                                                               Func<string, bool> bereitsInstalliert)
        {
            try
            {
                // Silent if either the engine was started with the silent parameter or the caller
                // asks for it. Both operands are plain bools, so the non-short-circuit | gives the
                // same value as ||.
                bool silentInstallation = engine.MitSilentParamaterGestartet | still;
                // An already installed package returns a successful result at once. None of the
                // later steps, including Features, run for it.
                if (bereitsInstalliert(package.Id))
                {
                    logging($"{UebersetzungsHelper.HoleAnzeigename(package.Id)} wurde bereits installiert");
                    return new Installationsergebnis(package, true, false, true);
                }

                Installationsergebnis ergebnis = new Installationsergebnis(package, true, silentInstallation, false);
                if (!silentInstallation)
                {
                    // The protocol entry is written only for visible installs, so silent runs add
                    // no start line for the component.
                    addProtokoll("ProtokollEintragBeginnKomponenteInstallation", UebersetzungsHelper.HoleAnzeigename(package.Id));
                }

                logging($"Starte Installation von {UebersetzungsHelper.HoleAnzeigename(package.Id)}");

                if (package.PreRequisits != null && package.PreRequisits.Any())
                {
                    logging($"Prüfe benötigte Komponenten für die Installation von {UebersetzungsHelper.HoleAnzeigename(package.Id)}");
                    // Each prerequisite is wrapped in its own Package sharing the parent's
                    // variables. It is always run through installiereExe, and only when its id is
                    // not yet installed. Its NurInProtokoll flag is set from the combined success
                    // so far.
                    foreach (BenoetigteKomponente prerequisit in package.PreRequisits)
                    {
                        //Reorganize Prerequisit in Package
                        Package preReqPackage = new Package(prerequisit, package.Variablen);
                        if (!bereitsInstalliert(preReqPackage.Id))
                        {
                            var preReqErgebnis = installiereExe(preReqPackage);
                            ergebnis.Erfolgreich = ergebnis.Erfolgreich && preReqErgebnis.Erfolgreich;
                            package.InstallationErfolgreich = ergebnis.Erfolgreich;
                            preReqErgebnis.NurInProtokoll = ergebnis.Erfolgreich;
                            reaktion(preReqErgebnis, engine.Methoden.Logging);
                        }
                    }
                }

                if (installationAbgebrochen())
                {
                    engine.Methoden.Logging.Log("Installation abgebrochen");
                    ergebnis.Erfolgreich = false;
                    return ergebnis;
                }

                if (package.Requires != null && package.Requires.Any())
                {
                    logging($"Prüfe Installation der benötigten Packages von {Path.GetFileName(UebersetzungsHelper.HoleAnzeigename(package.Id))}");
                    // Required packages are always installed with still = true, whatever this
                    // product's silent setting is. A null result counts as failure here.
                    var requireErgebnis = InstallierePackages(engine.Methoden, package.Requires, true, reaktion, installiereArchiv, installiereExe, engine.TestMode);
                    ergebnis.Erfolgreich = (requireErgebnis?.Erfolgreich ?? false) && ergebnis.Erfolgreich;
                    package.InstallationErfolgreich = ergebnis.Erfolgreich;
                }

                if (installationAbgebrochen())
                {
                    engine.Methoden.Logging.Log("Installation abgebrochen");
                    ergebnis.Erfolgreich = false;
                    return ergebnis;
                }

                logging("Führe Aktionen vor der Installation des Packages aus.");
                // The pre-install actions get manuellerInstallationsabbruch, so they can trigger a
                // cancel that the next check picks up.
                PackageHelper.FuehreInstallationsFunktionenVorDerInstallationAus(package, engine, manuellerInstallationsabbruch, addProtokoll);

                if (installationAbgebrochen())
                {
                    engine.Methoden.Logging.Log("Installation abgebrochen");
                    ergebnis.Erfolgreich = false;
                    return ergebnis;
                }

                SchreibeRegistryKeys(package, setupVariablen, engine);

                if (installationAbgebrochen())
                {
                    engine.Methoden.Logging.Log("Installation abgebrochen");
                    ergebnis.Erfolgreich = false;
                    return ergebnis;
                }

                // Errors while unpacking are caught here. They mark the result as failed, but the
                // install goes on to shortcuts, INI and post-install actions unless a cancel is
                // set.
                if (package.HatArchiv)
                {
                    logging($"Package: {package.Art} ist Archivpackage.");
                    try
                    {
                        engine.Methoden.Logging.Log("Beginne Package Installation");
                        InstalliereArchivPackage(package, engine, setupVariablen, ueberspringeDatei, worker, logging, installationAbgebrochen, automatischerInstallationsabbruch);
                        engine.Methoden.Logging.Log("Package Installation beendet");

                        engine.Methoden.Logging.Log("Prüfe ob eigene Produktinstanz");
                        if (package.EigeneProduktInstanz != null)
                        {
                            engine.Methoden.Logging.Log("Package ist eigene Produktinstanz");
                            // The instance path from the package can contain setup variables. They
                            // are replaced first, then the file prefix is removed and the
                            // directory part is taken. The information file is written only if
                            // that directory exists after unpacking.
                            var pfad = new ComparablePath(SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, package.EigeneProduktInstanz.Installationspfad?.NormalizedPath, package).RemoveFilePrefixAndGetDirectory());
                            engine.Methoden.Logging.Log("Ermittelter Installationspfad: " + pfad);
                            if (engine.Methoden.FileSystem.DirectoryExists(pfad))
                            {
                                PackageHelper.ErstelleInstallationsinformationenFuerEigenständigeInstanz(engine, package, pfad);
                            }
                        }

                        engine.Methoden.Logging.Log("Setze Package Installationsstatus");
                        package.InstallationErfolgreich = ergebnis.Erfolgreich;
                        package.InstallationDurchgefuehrt = true;

                        engine.Methoden.Logging.Log("Prüfe Suitenamen des Package");
                        // A package with a suite key name has its standalone product registry key
                        // removed once the archive install has run.
                        if (!string.IsNullOrWhiteSpace(package.SuiteKeyName))
                        {
                            engine.Methoden.Logging.Log("Entferne Registry Eintrag");
                            RegistryHelper.EntferneRegistryEigenstaendigenProduktKey(package, engine);
                        }
                    }
                    catch (Exception ex)
                    {
                        engine.Methoden.Logging.Log("Logge Fehler");
                        logException($"Fehler bei der Installation des Archives {UebersetzungsHelper.HoleAnzeigename(package.Id)}: {ex.Message}", ex);
                        ergebnis.Erfolgreich = false;
                        package.InstallationErfolgreich = ergebnis.Erfolgreich;
                    }
                }

                if (installationAbgebrochen())
                {
                    engine.Methoden.Logging.Log("Installation abgebrochen");
                    ergebnis.Erfolgreich = false;
                    return ergebnis;
                }

                engine.Methoden.Logging.Log("Prüfe ob Shortcuts erzeugt werden sollen");
                if (package.ShortCuts != null && package.ShortCuts.Any())
                {
                    engine.Methoden.Logging.Log("Erzeuge Shortcuts");
                    // Shortcuts are created one after another. Failures inside CreateShortcut are
                    // only logged and never change ergebnis.
                    foreach (var shortcut in package.ShortCuts)
                    {
                        CreateShortcut(package.Id, shortcut, engine);
                    }
                }

                if (installationAbgebrochen())
                {
                    engine.Methoden.Logging.Log("Installation abgebrochen");
                    ergebnis.Erfolgreich = false;
                    return ergebnis;
                }

                IniDateiHelper.SchreibeIniDatei(package, engine);

                if (installationAbgebrochen())
                {
                    engine.Methoden.Logging.Log("Installation abgebrochen");
                    ergebnis.Erfolgreich = false;
                    return ergebnis;
                }

                engine.Methoden.Logging.Log("Führe Aktionen nach der Installation aus");
                PackageHelper.FuehreInstallationsFunktionenNachDerInstallationAus(package, engine, manuellerInstallationsabbruch, addProtokoll);

                if (installationAbgebrochen())
                {
                    engine.Methoden.Logging.Log("Installation abgebrochen");
                    ergebnis.Erfolgreich = false;
                    return ergebnis;
                }

                engine.Methoden.Logging.Log("Prüfe ob Package Features enthält");
                if (package.Features != null && package.Features.Any())
                {
                    engine.Methoden.Logging.Log("Package enthält Features");
                    logging($"Prüfe Installation der Features von {UebersetzungsHelper.HoleAnzeigename(package.Id)}");
                    // Features planned as Nichts are filtered out; the rest use the silent
                    // setting of the parent.
                    var comp = package.Features.Where(x => x.GeplanterStatus != GeplanterStatus.Nichts).ToList();
                    // Features inherit silentInstallation from the parent, unlike Requires, which
                    // are always installed silently.
                    var featureErgebnis = InstallierePackages(engine.Methoden, comp, silentInstallation, reaktion, installiereArchiv, installiereExe, engine.TestMode);
                    ergebnis.Erfolgreich = featureErgebnis.Erfolgreich && ergebnis.Erfolgreich;
                    package.InstallationErfolgreich = ergebnis.Erfolgreich;
                }

                engine.Methoden.Logging.Log("Gib Installationsergebnis zurück");
                return ergebnis;
            }
            catch (Exception ex)
            {
                engine.Methoden.Logging.Exception("Fehler bei der Installation eines Produktes", ex);
            }

            // Reached only through the outer catch. The normal paths all return earlier with
            // ergebnis.
            return new Installationsergebnis(package, false, false, false);
        }

        /// <summary>
        /// Writes each registry value of the package whose Condition is empty or true against the
        /// package variables plus the setup variables. Every value that gets this far is recorded
        /// under the package id in engine.AngelegteRegistryValues, even in test mode where nothing
        /// is written. An exception on one value is logged and the loop goes on. A value that
        /// throws before the record step is not recorded.
        /// </summary>
        private static void SchreibeRegistryKeys(Package package, List<XmlVariable> setupVariablen, Engine engine)
        {
            if (package.RegistryKeys == null || !package.RegistryKeys.Any())
            {
                return;
            }

            foreach (RegistryValue reg in package.RegistryKeys)
            {
                if (!string.IsNullOrEmpty(reg.Condition) &&
                    !InstallationsBedingung.BedingungErfuellt(reg.Condition,
                                                              package.Variablen.AddiereSetupVariablen(setupVariablen, engine),
                                                              engine.Methoden))
                {
                    continue;
                }

                // The root is given as text in the package definition and is turned into a
                // registry hive before the key is opened.
                var root = reg.Root.RootStringToHive();
                try
                {
                    IRegistry regEditor = engine.Methoden.Registry.OpenKey(root, reg.Key, true, true);
                    // Setup variables in the value text are replaced before writing, so the log
                    // below shows the final value.
                    var value = SetupVariablenHelper.ErsetzeVariablenDurchWert(engine, reg.Value, package);
                    if (!engine.TestMode)
                    {
                        regEditor?.Write(reg.Name, reg.Type, value);
                    }

                    engine.Methoden.Logging.Log($"Schreibe Registrykey: \"{reg.Root}\\{reg.Key}\" und Value \"{reg.Name}\": {value}");
                    // The list per package id is created on first use. Later values for the same
                    // id are appended, duplicates included.
                    if (engine.AngelegteRegistryValues.ContainsKey(package.Id))
                    {
                        engine.AngelegteRegistryValues[package.Id].Add(reg);
                    }
                    else
                    {
                        engine.AngelegteRegistryValues.Add(package.Id, new List<RegistryValue> { reg });
                    }
                }
                catch (Exception ex)
                {
                    engine.Methoden.Logging.Log($"Fehler beim Schreiben des Registrykeys nach {reg.Root}\\{reg.Key}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Installs a third-party product, either from a file already extracted from the setup or
        /// from a download. It returns success at once when the product's condition is not met or
        /// the id is already installed. Post-install actions run only on success. On failure both
        /// package install flags are reset to false.
        /// </summary>
        public static Installationsergebnis InstalliereExternesProdukt(this Package package,
                                                                       Engine engine,
                                                                       List<XmlVariable> setupVariablen,
                                                                       Func<ExtractPayload, ComparablePath> ermittlePfad,
                                                                       Action<string, Exception> logging,
                                                                       Action installationAbbruch,
                                                                       Action<string, string> addProtokoll,
                                                                       Func<ExternesProdukt, KeyValuePair<KeyValuePair<bool, Exception>, ComparablePath>> downloadWorker,
                                                                       Func<string, bool> bereitsInstalliert)
        {
            // A false condition is treated like an already installed product: the result is
            // successful and nothing runs.
            if (!InstallationsBedingung.BedingungErfuellt(package.ExternesProdukt.Bedingung, package.Variablen.AddiereSetupVariablen(setupVariablen, engine), engine.Methoden) ||
                bereitsInstalliert(package.Id))
            {
                return new Installationsergebnis(package, true, false, true);
            }

            var produkt = package.ExternesProdukt;
            Installationsergebnis ergebnis = new Installationsergebnis(package, produkt, true, false, false);
            logging("Starte Installation von externem Produkt " + ergebnis.Anzeigename, null);
            if (package.IstWaehlbaresProdukt)
            {
                addProtokoll("ProtokollEintragBeginnKomponenteInstallation", UebersetzungsHelper.HoleAnzeigename(package.Id));
            }

            PackageHelper.FuehreInstallationsFunktionenVorDerInstallationAus(package, engine, installationAbbruch, addProtokoll);

            // Without a download URL the installer is taken from the extracted payload.
            // ermittlePfad maps the product's source path to a local file.
            if (string.IsNullOrEmpty(produkt.DownloadUrl))
            {
                //Entpackte Datei soll installiert werden.
                ExtractPayload info = new ExtractPayload { FileName = produkt.Quellpfad };
                ComparablePath pfad = ermittlePfad(info);
                ergebnis.Erfolgreich = InstalliereExe(package, produkt, engine, pfad, logging).Erfolgreich;
            }
            else
            {
                logging("Starte Download von: " + produkt.DownloadUrl, null);
                addProtokoll("ProtokollEintragDownloadStart", produkt.DownloadName);
                addProtokoll("DownloadFortschritt", "0");
                // The download callback returns nested pairs: Key.Key is the success flag,
                // Key.Value an optional exception, and Value the path of the downloaded file.
                var downloadInfo = downloadWorker(produkt);
                if (downloadInfo.Key.Key)
                {
                    addProtokoll("ProtokollEintragBeginnKomponenteInstallation", produkt.DownloadName);
                    ergebnis.Erfolgreich = InstalliereExe(package, produkt, engine, downloadInfo.Value, logging).Erfolgreich;
                }
                else
                {
                    ergebnis.Erfolgreich = false;
                    if (downloadInfo.Key.Value != null)
                    {
                        logging("Der Download konnte nicht erfolgreich durchgeführt werden: " + downloadInfo.Key.Value.Message, downloadInfo.Key.Value);
                    }

                    addProtokoll("ProtokollEintragDownloadError", produkt.DownloadName);
                }
            }

            if (ergebnis.Erfolgreich)
            {
                PackageHelper.FuehreInstallationsFunktionenNachDerInstallationAus(package, engine, installationAbbruch, addProtokoll);
            }
            else
            {
                package.InstallationDurchgefuehrt = false;
                package.InstallationErfolgreich = false;
            }

            return ergebnis;
        }

        /// <summary>
        /// Lists the resolved target path of every archive file in the package. Paths that come out
        /// empty or still contain a '$' after variable replacement are left out, as they still hold
        /// an unresolved variable. A package without archive files gives an empty list, never null.
        /// </summary>
        public static List<ComparablePath> HoleDateiZielPfade(this Package package, Engine engine)
        {
            List<ComparablePath> zielPfade = new List<ComparablePath>();
            if (package?.ArchivInfo?.Dateien?.Any() != true)
            {
                return zielPfade;
            }

            foreach (var info in package.ArchivInfo.Dateien)
            {
                var zielPfad = ErmittleVariablenfreienDateipfad(info.ZielPfad, package, engine);
                if (ComparablePath.IsNullOrEmpty(zielPfad) || zielPfad.Contains('$'))
                {
                    continue;
                }

                zielPfade.Add(zielPfad);
            }

            return zielPfade;
        }

        /// <summary>
        /// Wraps InstalliereExterneDatei. Any exception becomes a failed result. In the finally
        /// block the installer file at pfad is deleted whether the install worked or not, and only
        /// a failed delete is logged.
        /// </summary>
        private static Installationsergebnis InstalliereExe(Package package, ExternesProdukt produkt, Engine engine, ComparablePath pfad, Action<string, Exception> logging)
        {
            try
            {
                return InstalliereExterneDatei(produkt, package, engine, pfad, logging);
            }
            catch (Exception ex)
            {
                logging($"Fehler bei der Installation von externem Produkt {pfad}: {ex.Message}", ex);
                return new Installationsergebnis(package, produkt, false, false, false);
            }
            finally
            {
                if (engine.Methoden.FileSystem.Exists(pfad) && !engine.Methoden.FileSystem.Delete(pfad))
                {
                    logging($"Die Datei \"{pfad}\" konnte nicht gelöscht werden.", null);
                }
            }
        }

        /// <summary>
        /// Records a file created for a package identifier. A path equal to one already stored for
        /// that identifier, by IsEqual, is skipped. Null or empty stored entries are ignored in
        /// that comparison. A new identifier gets a fresh bag holding just this path.
        /// </summary>
        public static void AddCreatedFile(this ConcurrentDictionary<string, ConcurrentBag<ComparablePath>> dict, string identifier, ComparablePath filePath, ILogging logging)
        {
            if (dict.ContainsKey(identifier))
            {
                if (dict[identifier].Where(x => !ComparablePath.IsNullOrEmpty(x)).Any(x => x.IsEqual(filePath)))
                {
                    return;
                }

                logging.Log($"Datei wurde entpacken -> PackageIdentifier: {identifier} -> Datei: {filePath}");
                dict[identifier].Add(filePath);
            }
            else
            {
                logging.Log($"Datei wurde entpacken -> PackageIdentifier: {identifier} -> Datei: {filePath}");
                dict.TryAdd(identifier, new ConcurrentBag<ComparablePath> { filePath });
            }
        }

        /// <summary>
        /// Creates the .lnk files for one shortcut definition, on the common desktop and/or in a
        /// fixed subfolder of the Programs start menu folder, each only if the matching install
        /// option is on. The link target is the working directory combined with shortcut.Target. If
        /// the working directory cannot be resolved, no link is created.
        /// </summary>
        private static void CreateShortcut(string packageId, Shortcut shortcut, Engine engine)
        {
            engine.Methoden.Logging.Log("Shortcut Definition:");
            engine.Methoden.Logging.Log("---------------------");
            engine.Methoden.Logging.Log("Name: " + shortcut.Name);
            engine.Methoden.Logging.Log($"Für Desktop: {shortcut.FuerDesktop}");
            engine.Methoden.Logging.Log($"Für Startmenü: {shortcut.FuerStartmenu}");
            engine.Methoden.Logging.Log("Condition: " + shortcut.Condition);
            engine.Methoden.Logging.Log("Description: " + shortcut.Description);
            engine.Methoden.Logging.Log("Target: " + shortcut.Target);
            engine.Methoden.Logging.Log("WorkingDirectory: " + shortcut.WorkingDirectory);
            // The working directory holds setup path variables. Their resolved value is used both
            // as the link's working directory and as the base of its target.
            string verzeichnis = SetupVariablenHelper.ErsetzePfadVariablenDurchWerteAusDemSetup(engine, shortcut.WorkingDirectory);
            engine.Methoden.Logging.Log("Verzeichnis: " + verzeichnis);

            if (string.IsNullOrEmpty(verzeichnis))
            {
                engine.Methoden.Logging.Log("Arbeitsverzeichnis von Shortcut für " + shortcut.Name + " konnte nicht erwartet werden.");
                return;
            }

            List<ComparablePath> zielpfade = new List<ComparablePath>();
            var shortcutName = shortcut.Name + ".lnk";

            if (shortcut.FuerDesktop)
            {
                engine.Methoden.Logging.Log("Icon soll für Desktop angelegt werden");
                if (engine.Installationsoptionen.SollDesktopSymboleErstellen)
                {
                    zielpfade.Add(new ComparablePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), shortcutName)));
                    engine.Methoden.Logging.Log($"Pfad für Icon hinzugefügt: {zielpfade.Last()}");
                }
                else
                {
                    engine.Methoden.Logging.Log("Option für die Erzeugung von Verlinkungen auf dem Desktop ist deaktiviert.");
                }
            }

            if (shortcut.FuerStartmenu)
            {
                engine.Methoden.Logging.Log("Icon soll für Startmneü angelegt werden");
                if (engine.Installationsoptionen.SollStartMenueEintragErstellen)
                {
                    ComparablePath path = new ComparablePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "IxveNor Software"));
                    // The start menu subfolder is created first, as the link would otherwise have
                    // no folder to be saved in.
                    engine.Methoden.FileSystem.DirectoryCreate(path);
                    zielpfade.Add(path?.Combine(shortcutName));
                    engine.Methoden.Logging.Log($"Pfad für Icon hinzugefügt: {zielpfade.Last()}");
                }
                else
                {
                    engine.Methoden.Logging.Log("Option für die Erzeugung von Verlinkungen im Startmenü ist deaktiviert.");
                }
            }

            foreach (var zielpfad in zielpfade)
            {
                try
                {
                    engine.Methoden.Logging.Log($"Erstelle Icon {zielpfad}");
                    // In test mode each target path is only logged. No backup, delete or link
                    // creation happens, and nothing is recorded.
                    if (engine.TestMode)
                    {
                        continue;
                    }

                    WshShell shell = new WshShell();
                    // An existing file at the link path is backed up against the install path and
                    // then deleted, so the new link replaces it.
                    engine.Methoden.FileDatabase.BackupFile(engine.Installationsoptionen.Installationspfad, zielpfad, SetupFileDatabase.BackupFileType.Icon, engine.Methoden.Logging.Log);
                    engine.Methoden.FileSystem.Delete(zielpfad, engine.Methoden.Logging.Exception);
                    engine.Methoden.Logging.Log("Versuche Shortcut zu erzeugen.");
                    var link = shell.CreateShortcut(zielpfad?.NormalizedPath);
                    if (link is IWshShortcut shortcutInterface)
                    {
                        engine.Methoden.Logging.Log("Shortcut wurde erzeugt.");
                        shortcutInterface.TargetPath = Path.Combine(verzeichnis, shortcut.Target);
                        shortcutInterface.WorkingDirectory = verzeichnis;
                        shortcutInterface.Description = shortcut.Description;
                        engine.Methoden.Logging.Log("Icondefinitionen wurden gesetzt.");
                        shortcutInterface.Save();
                        engine.Methoden.Logging.Log("Icon wurde gespeichert.");
                        // The saved link is recorded under the package id, so it is known as a
                        // file this package created.
                        AddCreatedFile(engine.AngelegteDateien, packageId, zielpfad, engine.Methoden.Logging);
                    }
                    else
                    {
                        engine.Methoden.Logging.Log(link != null
                                                        ? $"Icon konnte nicht als Shortcut angelegt werden. Typ: {link.GetType()} Inhalt: {link}"
                                                        : "Icon konnte nicht als Shortcut angelegt werden. CreateShortcut Funktion fehlgeschlagen");
                        // When CreateShortcut does not give an IWshShortcut, the path is still
                        // recorded and the method returns. Any remaining target paths, e.g. the
                        // start menu entry after the desktop one, are not processed.
                        AddCreatedFile(engine.AngelegteDateien, packageId, zielpfad, engine.Methoden.Logging);
                        return;
                    }
                }
                catch (Exception e)
                {
                    engine.Methoden.Logging.Log($"Icon {zielpfad} konnte nicht erstellt werden: {e.Message}");
                }
            }
        }


        #region Automatisch erzeugte Funktionen, um die Methoden zu kapseln

        /// <summary>
        /// Sends an action to the engine with the object as JSON and blocks until the reply
        /// callback has stored a non-empty string. A null or empty reply keeps returnValue empty,
        /// so the wait condition stays unmet.
        /// </summary>
        private static string EngineAktion(this Engine engine, EngineAktionen aktion, object objekt)
        {
            string returnValue = string.Empty;
            engine.SendMessage(aktion.ToString(), engine.Methoden.Json.Serialize(objekt), r =>
            {
                returnValue = r?.ToString() ?? string.Empty;
                return r;
            });

            engine.Methoden.WaitUntil(() => !string.IsNullOrEmpty(returnValue));

            return returnValue;
        }

        /// <summary>
        /// Installs an archive package in three stages. First the engine is asked to extract the
        /// package's file database to the temp path. Then a list of files to unpack is built, with
        /// conditions checked and target names resolved, and handed to the background worker. Last
        /// the database is removed again. If the database cannot be extracted, the error-abort
        /// callback is called and nothing is unpacked.
        /// </summary>
        private static void InstalliereArchivPackage(this Package package, Engine engine, List<XmlVariable> setupVariablen, Action dateiUeberspringenFunc, BackgroundWorker worker, Action<string> logging, Func<bool> installationAbgebrochen, Action installationsabbruchWegenFehler)
        {
            logging("Bearbeite Package: " + package.ArchivInfo.ProduktTyp);
            logging("Entpacke Dateidatenbank");

            // The engine reply is parsed with bool.Parse, so it must be "True" or "False" in any
            // letter case. Other text makes Parse throw, which InstalliereProdukt catches as an
            // archive error.
            if (!bool.Parse(EngineAktion(engine, EngineAktionen.EntpackePackageDatabase, new ExtractPackageDatabase { PackageTyp = package.ArchivInfo.ProduktTyp, TempPfad = engine.Methoden.FileSystem.TempPath() })))
            {
                logging("Dateidatenbank konnte nicht entpackt werden..");
                installationsabbruchWegenFehler();
                return;
            }

            var packageEntries = new List<EntpackeDateiModel>();
            logging("Verarbeite Archivdateien:");
            // Filtern der Dateien aus der Datenbank
            foreach (ProductFile file in package.ArchivInfo.Dateien)
            {
                // A cancel stops the building of the list. The entries collected up to that point
                // are still handed to the worker below.
                if (installationAbgebrochen())
                {
                    logging("Installation wurde abgebrochen");
                    break;
                }

                StringBuilder sb = new StringBuilder();
                sb.Append($"ZielPfad: '{file.ZielPfad}' | ");
                sb.Append("FileIdentifier: '" + file.FileIdentifier + "' | ");
                sb.Append("Bedingung: '" + file.Bedingung + "' | ");
                sb.Append($"DarfUebersprungenWerden: '{file.DarfUebersprungenWerden}' | ");
                sb.Append($"Schreibschutz: '{file.Schreibschutz}' | ");
                sb.Append($"Kann übersprungen werden: '{file.DarfUebersprungenWerden}' | ");
                sb.Append($"Hat Schreibschutz: '{file.Schreibschutz}'");
                logging(sb.ToString());
                bool entpacken = true;
                // A file with a condition is unpacked only if the condition is true. An evaluation
                // error is logged only when the result is false.
                if (!string.IsNullOrEmpty(file.Bedingung))
                {
                    logging("Datei hat Bedingung: " + file.Bedingung);
                    var bedingungResult = InstallationsBedingung.BedingungErfuelltMitError(package.Variablen.AddiereSetupVariablen(setupVariablen, engine), file.Bedingung, engine.Methoden);
                    logging($"Bedingung erfüllt: {bedingungResult.Key}");
                    entpacken = bedingungResult.Key;
                    var error = bedingungResult.Value;
                    if (!entpacken && !string.IsNullOrEmpty(error))
                    {
                        logging($"Fehler bei der Auswertung der Bedingung {file.Bedingung} von {file.ZielPfad}: {error}");
                    }
                }

                if (!entpacken)
                {
                    logging("Datei soll nicht Installiert werden");
                    // Skipped files are reported through the callback, so whatever counts
                    // processed files also counts these.
                    dateiUeberspringenFunc();
                    continue;
                }

                logging("Ermittle Zielpfad");
                // The resolved path is split into directory and file name. A set ZielDateiName
                // replaces only the name, so the file is renamed but stays in the same directory.
                var zielpfad = ErmittleVariablenfreienDateipfad(file.ZielPfad, package, engine);
                var zielname = zielpfad?.GetFileName();
                var zielPfad = zielpfad?.GetDirectoryName();
                if (!ComparablePath.IsNullOrEmpty(file.ZielDateiName))
                {
                    logging($"Umbenennung nach '{file.ZielDateiName}'");
                    zielname = file.ZielDateiName;
                }

                logging($"Zielpfad: '{zielpfad}'");
                logging("Erzeuge Model für die Entpackung");
                var fileModel = new EntpackeDateiModel
                {
                    DateiInformation = file,
                    Zielpfad = zielPfad,
                    ZielDateiname = zielname,
                    PackageId = package.Id
                };

                packageEntries.Add(fileModel);
            }

            // Waits for any earlier run of the shared worker to end before starting it again,
            // since a BackgroundWorker cannot run twice at once. DoEvents keeps the window message
            // loop going while this thread waits.
            while (worker.IsBusy)
            {
                Thread.Sleep(250);
                Application.DoEvents();
            }

            engine.Methoden.BackgroundWorker.RunAsync(worker, packageEntries);

            // The second wait blocks until the worker has unpacked all entries. The file database
            // must not be removed before then.
            while (worker.IsBusy)
            {
                Thread.Sleep(250);
                Application.DoEvents();
            }

            logging("Entferne Dateidatenbank");
            if (!bool.Parse(EngineAktion(engine, EngineAktionen.EntfernePackageDatabase, new ExtractPackageDatabase { PackageTyp = package.ArchivInfo.ProduktTyp, TempPfad = engine.Methoden.FileSystem.TempPath() })))
            {
                logging("Dateidatenbank konnte nicht entfernt werden..");
                return;
            }

            logging("Dateidatenbank wurde entfernt");
        }

        /// <summary>
        /// Entfernt vorhandene Variablen ($blaus$) im angegebenen Quellnamen
        /// </summary>
        /// <param name="quellName">Zu bereinigender Pfad</param>
        /// <param name="package">Package</param>
        /// <param name="engine"></param>
        /// <returns>Bereinigter Dateipfad</returns>
        public static ComparablePath ErmittleVariablenfreienDateipfad(ComparablePath quellName, Package package, Engine engine)
        {
            // Each package variable marked as a directory replaces its $Name$ placeholder. A value
            // not yet computed is worked out on demand. For example "$Ziel$\\bin\\a.dll" with Ziel
            // = "C:\\App" becomes "C:\\App\\bin\\a.dll". A variable that still has no value keeps
            // its placeholder. Setup-wide path variables are replaced afterwards.
            var name = quellName?.NormalizedPath;
            if (package.Variablen != null && package.Variablen.Any())
            {
                foreach (var variable in package.Variablen.Where(x => x.IstVerzeichnis))
                {
                    if (variable.ErmittelterWert == null)
                    {
                        VariablenHelper.ErmittleVariablenWert<string>(new List<XmlVariable> { variable }, package.Variablen, engine.Methoden, false);
                    }

                    name = name?.Replace("$" + variable.Name + "$", variable.ErmittelterWert?.ToString() ?? "$" + variable.Name + "$");
                }
            }

            return new ComparablePath(SetupVariablenHelper.ErsetzePfadVariablenDurchWerteAusDemSetup(engine, name));
        }

        /// <summary>
        /// Installiert eine externes Produkt mit der angegebenen Datei
        /// </summary>
        /// <param name="produkt">Produkt, welches installiert werden soll</param>
        /// <param name="package"></param>
        /// <param name="engine"></param>
        /// <param name="pfad">Pfad mit dem Produkt</param>
        /// <param name="logging"></param>
        /// <returns>True, wenn das Produkt erfolgreich installiert wurde, ansonsten false</returns>
        private static Installationsergebnis InstalliereExterneDatei(this ExternesProdukt produkt, Package package, Engine engine, ComparablePath pfad, Action<string, Exception> logging)
        {
            // A missing path or package gives a failed result without starting anything.
            if (ComparablePath.IsNullOrEmpty(pfad) || package == null)
            {
                return new Installationsergebnis(package, produkt, false, false, false);
            }

            var exitcode = 0;
            engine.Methoden.Logging.Log("Ermittle Installationsparameter für externe Datei");
            // Variables whose every entry of the same name still has no value are computed against
            // the setup variables plus the package variables. The resolved $Name$ placeholders are
            // then replaced in produkt.InstallCommand. This changes the command on the product
            // object itself.
            var variableListe = package.Variablen?.GroupBy(x => x.Name).Where(x => x.All(y => y.ErmittelterWert == null));
            var variablen = SetupVariablenHelper.SetupVariablenListe(engine);
            variablen.AddRange(package.Variablen ?? new List<XmlVariable>());
            if (variableListe != null)
            {
                VariablenHelper.ErmittleVariablenwert(variableListe.SelectMany(x => x).ToList(), variablen, engine.Methoden);
            }

            foreach (var variable in variablen)
            {
                if (variable.ErmittelterWert != null)
                {
                    produkt.InstallCommand = produkt.InstallCommand?.Replace("$" + variable.Name + "$", variable.ErmittelterWert?.ToString());
                }
            }

            // The log copy of the command later gets only the instance name replaced. The password
            // placeholder stays in the logged text, while the real command gets the password.
            var installCommandFuerLog = produkt.InstallCommand;
            if (package.DatenbankEinstellungen != null)
            {
                engine.Methoden.Logging.Log("Ermittle Datenbankeinstellungen");
                var sqlInstanzFuerInstallation = "$SqlInstanzName$";
                var sqlPasswordForInstallation = "$SqlServerPassword$";
                //Setze Instanzname
                package.DatenbankEinstellungen.StandardInstanzname = ErzeugeSqlInstanzNamen(package.DatenbankEinstellungen.StandardInstanzname, engine.Methoden);
                var passwort = package.DatenbankEinstellungen.GeaendertesSqlPasswortVomNutzer ?? package.DatenbankEinstellungen.StandardPasswort;
                engine.Installationsoptionen.SqlInstanzname = package.DatenbankEinstellungen.StandardInstanzname;

                produkt.InstallCommand = produkt.InstallCommand?.Replace(sqlInstanzFuerInstallation, package.DatenbankEinstellungen.StandardInstanzname).Replace(sqlPasswordForInstallation, passwort);
                installCommandFuerLog = installCommandFuerLog?.Replace(sqlInstanzFuerInstallation, package.DatenbankEinstellungen.StandardInstanzname);
                package.DatenbankEinstellungen.Systemsprache = HoleSystemSprache(engine.Methoden);
                if (package.DatenbankEinstellungen.Systemsprache != "de-DE")
                {
                    SetzeSystemSprache(engine.Methoden, "de-DE");
                    package.DatenbankEinstellungen.SystemspracheFuerInstallationGeandert = true;
                }
            }

            // .exe files start directly with the command as arguments. .msi files start through
            // msiexec /i with the quoted path. Any other extension starts nothing and leaves
            // exitcode at 0, so the result reports success. A null process also leaves exitcode at
            // 0 and does not set InstallationDurchgefuehrt.
            var extension = pfad.GetExtension(true);
            switch (extension)
            {
                case ".exe":
                    logging($"Starte Installation von {pfad} mit {installCommandFuerLog}", null);
                    if (!engine.TestMode)
                    {
                        var startInfo = new ProcessStartInfo(pfad.NormalizedPath);
                        if (!string.IsNullOrEmpty(produkt.InstallCommand))
                        {
                            startInfo.Arguments = produkt.InstallCommand;
                        }

                        var process = engine.Methoden.StartProcess(startInfo);
                        if (process != null)
                        {
                            // Polls until the installer exits while pumping window messages, so
                            // the UI stays responsive during long installs.
                            while (!engine.Methoden.ProcessHasExited(process))
                            {
                                Thread.Sleep(1);
                                Application.DoEvents();
                            }

                            exitcode = engine.Methoden.ProcessExitCode(process);
                            package.InstallationDurchgefuehrt = true;
                        }
                    }
                    else
                    {
                        package.InstallationDurchgefuehrt = true;
                    }

                    break;
                case ".msi":
                    logging($"Starte Installation von msiexec.exe und Argumenten '/I {pfad} {installCommandFuerLog}'", null);
                    if (!engine.TestMode)
                    {
                        var process = engine.Methoden.StartProcess(new ProcessStartInfo
                        {
                            FileName = "msiexec.exe",
                            Arguments = $"/i \"{pfad}\" {produkt.InstallCommand}"
                        });

                        if (process != null)
                        {
                            while (!engine.Methoden.ProcessHasExited(process))
                            {
                                Thread.Sleep(1);
                                Application.DoEvents();
                            }

                            exitcode = engine.Methoden.ProcessExitCode(process);
                            package.InstallationDurchgefuehrt = true;
                        }
                    }
                    else
                    {
                        package.InstallationDurchgefuehrt = true;
                    }

                    break;
            }

            if (package.DatenbankEinstellungen != null && package.DatenbankEinstellungen.SystemspracheFuerInstallationGeandert)
            {
                SetzeSystemSprache(engine.Methoden, package.DatenbankEinstellungen.Systemsprache);
            }

            logging($"Installation mit ReturnCode: {exitcode} beendet", null);
            // The return codes 3010, 1603 and 1638 are logged with their messages and then counted
            // as success by setting them to 0. 5100 and any other non-zero code make the result
            // fail.
            switch (exitcode)
            {
                case 3010:
                    logging("Das Installierte Produkt hat einen Neustart angefordert.", null);
                    exitcode = 0;
                    break;
                case 1603:
                    logging("Schwerwiegender Fehler bei der Installation. Installation wird fortgesetzt..", null);
                    exitcode = 0;
                    break;
                case 1638:
                    logging("Eine neuere Version ist bereits installiert. Installation wird fortgesetzt..", null);
                    exitcode = 0;
                    break;
                case 5100:
                    logging("Das System erfüllt nicht alle Anforderungen für die Installation. Eventuell müssen noch Systemupdates installiert werden. Bitte Installieren sie das Programm manuell, nachdem der Fehler behoben wurde.", null);
                    exitcode = 5100;
                    break;
            }

            return new Installationsergebnis(package, produkt, exitcode == 0, false, false);
        }

        /// <summary>
        /// Collects the value names under the SQL Server instance names key from both the 64-bit
        /// and 32-bit registry views. A name present in both views appears twice. A missing key
        /// adds nothing.
        /// </summary>
        private static List<string> HoleSqlInstanzNamenAusRegistry(ISetupExternalMethods methoden)
        {
            List<string> instanzen = new List<string>();
            var registryInstanzenNamen = methoden.Registry.OpenKey(RegistryHive.LocalMachine, RegistryView.Registry64, "SOFTWARE\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL", RegistryKeyPermissionCheck.ReadSubTree);
            if (registryInstanzenNamen != null)
            {
                instanzen.AddRange(registryInstanzenNamen.GetValueNames());
            }

            registryInstanzenNamen = methoden.Registry.OpenKey(RegistryHive.LocalMachine, RegistryView.Registry32, "SOFTWARE\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL", RegistryKeyPermissionCheck.ReadSubTree);
            if (registryInstanzenNamen != null)
            {
                instanzen.AddRange(registryInstanzenNamen.GetValueNames());
            }

            return instanzen;
        }

        /// <summary>
        /// Picks an instance name that does not clash with installed ones. An exact match counts as
        /// number 1, and a name that starts with the base and ends in a number counts as that
        /// number. The highest number plus one is used. For example, with base "INST" and installed
        /// "INST" and "INST3", the number goes 1, then 3, then 4, giving "INST4". With no match the
        /// number ends at 1 and the base name is returned unchanged.
        /// </summary>
        private static string ErzeugeSqlInstanzNamen(string basisInstanzName, ISetupExternalMethods methoden)
        {
            int instanzNummer = 0;
            List<string> instanzen = HoleSqlInstanzNamenAusRegistry(methoden);
            foreach (string instanzName in instanzen)
            {
                if (string.IsNullOrWhiteSpace(instanzName))
                {
                    continue;
                }

                if (instanzName == basisInstanzName)
                {
                    instanzNummer = 1;
                }
                else if (instanzName.ToUpper()?.StartsWith(basisInstanzName) == true && instanzName.Length > basisInstanzName.Length)
                {
                    string nummer = instanzName.Substring(basisInstanzName.Length);
                    if (!string.IsNullOrWhiteSpace(nummer))
                    {
                        if (int.TryParse(nummer, out int nr))
                        {
                            if (nr > instanzNummer)
                            {
                                instanzNummer = nr;
                            }
                        }
                    }
                }
            }

            instanzNummer++;
            if (instanzNummer > 1)
            {
                return $"{basisInstanzName}{instanzNummer}";
            }

            return basisInstanzName;
        }

        /// <summary>
        /// Reads LocaleName from the current user's international settings. It returns an empty
        /// string if the key cannot be opened, and null if the value is missing or not a string.
        /// </summary>
        private static string HoleSystemSprache(ISetupExternalMethods methoden)
        {
            methoden.Logging.Log("Ermittle Systemsprache");

            var regKey = methoden.Registry.OpenKey(Microsoft.Win32.RegistryHive.CurrentUser, "Control Panel\\International", RegistryKeyPermissionCheck.ReadSubTree);
            var value = string.Empty;
            if (regKey != null)
            {
                value = regKey.GetValue("LocaleName") as string;
            }

            methoden.Logging.Log("Ermittle Systemsprache ist: " + value);
            return value;
        }

        /// <summary>
        /// Changes the locale by writing the formatted template to a temp file and running
        /// control.exe with intl.cpl and the /f: option pointing at that file. It waits for the
        /// process to end and then deletes the file. If the file cannot be created, it returns
        /// without changing anything and without the success log. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private static void SetzeSystemSprache(ISetupExternalMethods methoden, string sprache)
        {
            try
            {
                methoden.Logging.Log("Setze Systemsprache auf " + sprache);
                var sprachDatei = methoden.FileSystem.TempPath()?.Combine("backupSprachKonfiguration.ini");
                var controlExe = methoden.FileSystem.GetFolderPath(Environment.SpecialFolder.System)?.Combine("control.exe");
                var argumente = "intl.cpl,, /f:\"" + sprachDatei + "\"";
                if (!methoden.FileSystem.Create(sprachDatei, methoden.Logging.Exception))
                {
                    return;
                }

                methoden.FileSystem.WriteAllLines(sprachDatei, new[] { string.Format(SprachVorlage, sprache) }, methoden.Logging.Exception);
                var prc = new Process { StartInfo = new ProcessStartInfo(controlExe?.NormalizedPath, argumente) };
                prc.Start();
                prc.WaitForExit();
                methoden.FileSystem.Delete(sprachDatei);
            }
            catch (Exception ex)
            {
                methoden.Logging.Exception("Fehler beim setzen der Systemsprache: " + ex.Message, ex);
                return;
            }

            methoden.Logging.Log("Setzen der Systemsprache auf " + sprache + " erfolgreich.");
        }
        #endregion
    }
}
