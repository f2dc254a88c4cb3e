/*
 * Reads and writes the IxveNor setup's registry entries under HKLM. These are its own "Programs
 * and Features" uninstall entry, one key per installed instance under the product key, and keys
 * for standalone products, plus removal of legacy entries. Key access goes through
 * HoleKeyAusRegistry or the ISetupExternalMethods.Registry abstraction, and product paths are
 * built from Software. Most write paths check engine.TestMode and then only log what they would
 * change. HoleInstallierteInstanzen merges instance keys with standalone product keys from
 * HoleEigenstaendigeInstallierteProdukte by installation path, and deletes instance keys whose
 * directory is gone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Models;
using Microsoft.Win32;

namespace IxveNor.Setup.Ui.Helper
{
    public static class RegistryHelper
    {
        //Pfade in der Registry
        public const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// SharedDll is declared alongside Uninstall but is not read anywhere in this class.
        /// </summary>
        public const string SharedDll = @"SOFTWARE\Microsoft\Windows\CurrentVersion\SharedDLLs\";

        public static string Software
        {
            // The choice depends on the operating system's bitness, not the process's, so on any
            // 64-bit Windows every product key below is looked up under SOFTWARE\WOW6432Node\.
            get { return Environment.Is64BitOperatingSystem ? @"SOFTWARE\WOW6432Node\" : @"SOFTWARE\"; }
        }

        /// <summary>
        /// IxveNorKey("X") gives "SOFTWARE\WOW6432Node\X" on 64-bit. An empty argument yields the
        /// parent SOFTWARE path itself, and the product-key removal relies on that.
        /// </summary>
        private static string IxveNorKey(string ixvenor)
        {
            return Software + ixvenor;
        }

        #region Uninstaller

        /// <summary>
        /// Entfernt Uninstaller-Schlüssel und -Datei.
        /// </summary>
        public static void EntferneUninstaller(Engine engine)
        {
            try
            {
                engine.Methoden.Logging.Log("Entferne Uninstaller Eintrag und Datei");
                // In test mode the message is logged but nothing is opened or deleted.
                if (engine.TestMode) return;

                // The Uninstall key is opened with write access (ReadWriteSubTree) so that the
                // subtree can be deleted; an exception on the way is logged and swallowed by the
                // catch below.
                var uninstallkey = HoleKeyAusRegistry(engine.Methoden, Uninstall, true);
                uninstallkey.DeleteSubKeyTree("IxveNor Uninstaller");
            }
            catch (Exception ex)
            {
                engine.Methoden.Logging.Exception("Fehler beim entfernen des Uninstallers: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Upgrade codes of older bundle uninstallers; any Uninstall subkey whose BundleUpgradeCode
        /// matches one of them is deleted, together with its cached uninstaller file, before the
        /// new entry is created.
        /// </summary>
        private static readonly List<string> InstallerCodes = new List<string>
        {
            //64Bit-Uninstaller
            "{BB12E222-C46D-46DE-99DF-C371E8310A94}",
            //ServerCE-Uninstaller
            "{31BBE605-3126-4472-A939-6551256FFB35}",
            //SLprofil-Uninstaller
            "{CBCDD8E1-8456-448A-B572-D17FF028D893}"
        };

        /// <summary>
        /// Erzeugt Uninstaller-Schlüssel.
        /// Überschreibt Uninstaller aus InstallerCodes.
        /// Kopiert Uninstaller-Datei aus Setup in %AppData%.
        /// </summary>
        public static void ErzeugeProgrammeUndFunktionenEintrag(Engine engine, Func<EngineAktionen, string, ComparablePath> entpackeDatei)
        {
            var uninstallkey = HoleKeyAusRegistry(engine.Methoden, Uninstall, true);
            // The names are read once into an array, so deleting subkeys in the loop further down
            // does not disturb the enumeration.
            var keys = uninstallkey.GetSubKeyNames();

            //bestehenden asln Uninstaller überschreiben falls noch älterer Uninstaller vorhanden ist
            if (keys.Any(x => x == "IxveNor Uninstaller"))
            {
                var key = uninstallkey.OpenSubKey("IxveNor Uninstaller", true, false);
                engine.Methoden.Logging.Log("Uninstall-Key bereits vorhanden " + key.Name);

                // A missing or empty DisplayVersion falls into the else branch and only gets the
                // current version written. A malformed one makes the Version constructor throw,
                // and no handler in this branch catches it.
                var versionstring = key.GetValue("DisplayVersion")?.ToString();
                if (!string.IsNullOrEmpty(versionstring))
                {
                    var version = new Version(versionstring);
                    // Example: stored "2.1.0" with setup version 2.1.0 or 2.2.0 re-extracts the
                    // uninstaller and rewrites the display values; with setup 2.0.0 those values
                    // are kept, but Publisher and URLInfoAbout below are still written.
                    if (engine.Setupinformationen.Version >= version)
                    {
                        var uninstallerPfad = EntpackeUndKopiereInstaller(engine, entpackeDatei);

                        key.WriteStringValue("DisplayVersion",engine.Setupinformationen.Version.ToString(), engine.Methoden.Logging.Exception);
                        key.WriteStringValue("DisplayIcon", uninstallerPfad?.NormalizedPath, engine.Methoden.Logging.Exception);
                        key.WriteStringValue("DisplayName", "IxveNor Setup", engine.Methoden.Logging.Exception);
                        key.WriteStringValue("UninstallString", uninstallerPfad?.NormalizedPath, engine.Methoden.Logging.Exception);
                        key.WriteStringValue("ModifyPath", uninstallerPfad?.NormalizedPath, engine.Methoden.Logging.Exception);
                    }
                }
                else
                {
                    key.WriteStringValue("DisplayVersion", engine.Setupinformationen.Version.ToString(), engine.Methoden.Logging.Exception);
                }

                // First() throws when the contact bar has no lines; the publisher is the text of
                // its first line.
                key.WriteStringValue("Publisher", engine.Setupinformationen.Sprachversion.KontaktLeiste.Zeilen.First().Text, engine.Methoden.Logging.Exception);
                // URLInfoAbout takes the first contact line that has a non-empty Url and is left
                // unwritten when there is none.
                var url = engine.Setupinformationen.Sprachversion.KontaktLeiste.Zeilen.FirstOrDefault(x => !string.IsNullOrEmpty(x.Url))?.Url;
                if (!string.IsNullOrEmpty(url))
                {
                    key.WriteStringValue("URLInfoAbout", url, engine.Methoden.Logging.Exception);
                }

                // An existing entry is only updated, so the legacy cleanup and key creation below
                // run only when no "IxveNor Uninstaller" key exists.
                return;
            }

            //alte Installer entfernen
            foreach (var k in keys)
            {
                try
                {
                    var key = uninstallkey.OpenSubKey(k);
                    // Only bundle-style entries that carry a BundleUpgradeCode value are examined;
                    // failures for one subkey are logged and the loop continues with the next.
                    if (key.GetValueNames().Contains("BundleUpgradeCode"))
                    {
                        var codeObject = key.GetValue("BundleUpgradeCode");
                        var codes = new List<string>();
                        // The value can come back as a single string (REG_SZ) or a string array
                        // (REG_MULTI_SZ); both forms are collected into one list so that one
                        // Contains test covers them.
                        if (codeObject is string)
                        {
                            codes = new List<string> {codeObject.ToString()};
                        }
                        if (codeObject is string[])
                        {
                            codes.AddRange(codeObject as string[]);
                        }

                        // A single matching code is enough to treat the entry as an outdated
                        // IxveNor uninstaller.
                        if (InstallerCodes.Any(x => codes.Contains(x)))
                        {
                            //veraltete Uninstaller-Datei entfernen
                            var deinstallerPath = new ComparablePath(key.GetValue("BundleCachePath")?.ToString());
                            // The cached bundle file is deleted only when BundleCachePath is set
                            // and the file exists; the registry key is removed either way.
                            if (!ComparablePath.IsNullOrEmpty(deinstallerPath) && engine.Methoden.FileSystem.Exists(deinstallerPath))
                            {
                                engine.Methoden.Logging.Log($"Entferne veralteten IxveNor Uninstaller aus {deinstallerPath}");
                                if (!engine.TestMode)
                                {
                                    engine.Methoden.FileSystem.Delete(deinstallerPath);
                                }
                            }

                            //veralteten Registry-Schlüssel entfernen
                            engine.Methoden.Logging.Log("Entferne veralteten IxveNor Uninstaller-RegistryKey " + k);
                            if (!engine.TestMode)
                            {
                                uninstallkey.DeleteSubKeyTree(k);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    engine.Methoden.Logging.Exception("Fehler beim Bearbeiten des UninstallKeys " + k + ": " + ex.Message, ex);
                }
            }

            engine.Methoden.Logging.Log("Lege neuen Uninstall Registry-Key an");
            // In test mode the outdated entries were only logged above, and no new key is written.
            if (engine.TestMode) return;

            //Programmeintrag in Programme und Funktionen anlegen
            try
            {
                var key = uninstallkey.CreateKey("IxveNor Uninstaller");
                // The key is created before extraction. If the extracted path comes back empty, an
                // empty "IxveNor Uninstaller" key remains, and the next run takes the
                // existing-key branch above.
                var uninstallerPath = EntpackeUndKopiereInstaller(engine, entpackeDatei);

                // This check only rejects a null or empty path; a path whose file failed to
                // extract still gets written, because EntpackeUndKopiereInstaller returns the path
                // regardless.
                if (!ComparablePath.IsNullOrEmpty(uninstallerPath))
                {
                    key.WriteStringValue("DisplayIcon", uninstallerPath?.NormalizedPath, engine.Methoden.Logging.Exception);
                    key.WriteStringValue("DisplayName", "IxveNor Setup", engine.Methoden.Logging.Exception);
                    key.WriteStringValue("DisplayVersion", engine.Setupinformationen.Version.ToString(), engine.Methoden.Logging.Exception);
                    key.WriteStringValue("Publisher", engine.Setupinformationen.Sprachversion.KontaktLeiste.Zeilen.First().Text, engine.Methoden.Logging.Exception);
                    key.WriteStringValue("UninstallString", uninstallerPath?.NormalizedPath, engine.Methoden.Logging.Exception);
                    key.WriteStringValue("ModifyPath", uninstallerPath?.NormalizedPath, engine.Methoden.Logging.Exception);

                    var url = engine.Setupinformationen.Sprachversion.KontaktLeiste.Zeilen.FirstOrDefault(x => !string.IsNullOrEmpty(x.Url))?.Url;
                    if (!string.IsNullOrEmpty(url))
                    {
                        key.WriteStringValue("URLInfoAbout", url, engine.Methoden.Logging.Exception);
                    }

                    // NoModify is set to 1 as an integer value, unlike the string values above,
                    // and only on a freshly created entry; the update branch never writes it.
                    key.Write("NoModify", "integer", 1);
                }
            }
            catch (Exception ex)
            {
                engine.Methoden.Logging.Exception("Fehler beim anlegen des neuen Uninstaller Keys: "+ex.Message, ex);
            }
        }


        /// <summary>
        /// Kopiert Uninstaller aus Setup nach %AppData%.
        /// </summary>
        /// <returns>The complete destinationPath of the installer.</returns>
        private static ComparablePath EntpackeUndKopiereInstaller(Engine engine, Func<EngineAktionen, string, ComparablePath> entpackeDatei)
        {
            // The target is %LocalAppData%\IxveNor_Uninstaller\IxveNor_Uninstaller.exe, which
            // lies outside the setup's temporary extraction location.
            var dir = engine.Methoden.FileSystem.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)?.Combine("IxveNor_Uninstaller");
            // The folder is created before extraction so that the callback can write the file into
            // it.
            engine.Methoden.FileSystem.DirectoryCreate(dir);
            const string name = "IxveNor_Uninstaller.exe";

            var fullFileName = dir?.Combine(name);
            engine.Methoden.Logging.Log($"Entpacke Uninstaller nach {fullFileName}");
            // The callback's return value is ignored; success is judged afterwards only by whether
            // the file exists at the target path.
            entpackeDatei(EngineAktionen.EntpackeUninstaller, fullFileName?.NormalizedPath);
            if (!engine.Methoden.FileSystem.Exists(fullFileName))
            {
                engine.Methoden.Logging.Log("Uninstaller wurde nicht korrekt entpackt");
            }
            // The path is returned even when the file is missing, so callers still write registry
            // values that point to it.
            return fullFileName;
        }

        #endregion

        #region EigenstaendigeProdukte

        /// <summary>
        /// Entfernt den Registry-Eintrag für das von diesem Setup installierte eigenständige Produkt.
        /// </summary>
        /// <param name="package">Zu entfernendes Eigenständiges Produkt</param>
        /// <param name="engine">The engine.</param>
        public static void EntferneRegistryEigenstaendigenProduktKey(Package package, Engine engine)
        {
            // Packages without a SuiteKeyName, or a null package, have no standalone product key
            // and are skipped.
            if (string.IsNullOrWhiteSpace(package?.SuiteKeyName)) return;
            // Each subkey under the product key represents one installation, identified by its
            // "Installationspfad" value.
            var key = HoleKeyAusRegistry(engine.Methoden, IxveNorKey(package.SuiteKeyName));
            if (key != null)
            {
                foreach (string subkeyName in key.GetSubKeyNames())
                {
                    var subkey = key.OpenSubKey(subkeyName);
                    if (subkey == null) continue;
                    var pfad = new ComparablePath(subkey.GetValue("Installationspfad") as string);
                    // The subkey is closed before a possible delete of its tree through the parent
                    // key.
                    subkey.Close();
                    // Only subkeys whose stored path equals this setup's installation path,
                    // compared via ComparablePath.Equals, are deleted; keys of other installations
                    // of the same product stay.
                    if (engine.Installationsoptionen.Installationspfad.Equals(pfad))
                    {
                        engine.Methoden.Logging.Log($"Entferne Registrierung für eigenständiges Produkt: Schlüssel: {subkeyName} unter Hauptschlüssel:{package.SuiteKeyName}");
                        if (!engine.TestMode)
                        {
                            try
                            {
                                key.DeleteSubKeyTree(subkeyName);
                            }
                            catch (Exception ex)
                            {
                                engine.Methoden.Logging.Exception($"Fehler beim Entfernen der Registrierung für ein eigenständiges Produkt aus der Registry: {ex.Message}", ex);
                            }
                        }
                    }
                }

                // The names are read again after the deletions; in test mode nothing was deleted,
                // so the product key only counts as empty when it had no subkeys from the start.
                var subKeyNames = key.GetSubKeyNames();

                key.Close();
                // Example: a product key with subkeys "31" and "32", where only "31" matches this
                // path, keeps the product key because "32" remains.
                if (subKeyNames.Length == 0)
                {
                    //Es sind keine Inhaltskeys mehr vorhanden, also kann der Produkt-Hauptkey entfernt werden

                    key = HoleKeyAusRegistry(engine.Methoden, IxveNorKey(string.Empty)); //Hauptkey
                    if (key != null)
                    {
                        engine.Methoden.Logging.Log($"Entferne Hauptschlüssel ({key.Name}\\{package.SuiteKeyName}) für eigenständige Produkt-Registrierung");
                        key.DeleteSubKeyTree(package.SuiteKeyName);

                    }
                }
            }
        }


        #endregion

        #region Alte und neue Instanzen

        /// <summary>
        /// Entfernt den Registry-Eintrag für die von diesem Setup installierte Instanz.
        /// </summary>
        /// <param name="engine">Engine.</param>
        public static void EntferneRegistryInstanzKey(Engine engine, string instanznummer)
        {
            // The instance key is the product key named by Setupinformationen.RegistryKeyName, and
            // each instance is a subkey named after its instance number.
            var key = HoleKeyAusRegistry(engine.Methoden, IxveNorKey(engine.Setupinformationen.RegistryKeyName));
            if (key != null)
            {
                engine.Methoden.Logging.Log("Entferne Instanzkey " + instanznummer + " unter " + key.Name);
                if (!engine.TestMode)
                {
                    try
                    {
                        // Deletion errors, such as a subkey that does not exist, are logged and
                        // not rethrown.
                        key.DeleteSubKeyTree(instanznummer);
                    }
                    catch (Exception ex)
                    {
                        engine.Methoden.Logging.Exception("Fehler beim Entfernen der Instanz in der Registry: " + ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Schreibt neue Installationsinformationen in die Registry.
        /// </summary>
        public static void ErzeugeOrderUpdateInstallationsinformationen(Engine engine, Func<string, bool> bereitsInstalliert)
        {
            var key = HoleKeyAusRegistry(engine.Methoden, IxveNorKey(engine.Setupinformationen.RegistryKeyName));
            if (key == null)
            {
                // When the product key is missing it is created below the Software path; if even
                // that cannot be opened, only a log entry is written and the instance steps below
                // are skipped.
                IRegistry pkey = HoleKeyAusRegistry(engine.Methoden, Software);
                if (pkey == null)
                {
                    engine.Methoden.Logging.Log("Ein Anlegen des Registry-Schlüssels für die Installation konnte nicht durchgeführt werden.");
                }
                else
                {
                    key = pkey.CreateKey(engine.Setupinformationen.RegistryKeyName);
                }
            }
                
            
            if (key != null)
            {
                //alten Instanzentrag löschen
                if (key.GetSubKeyNames().Contains(engine.Installationsoptionen.Installationsinstanznummer))
                {
                    try
                    {
                        engine.Methoden.Logging.Log("Entfernen alten Instanzschlüssels in der Registry: " + engine.Installationsoptionen.Installationsinstanznummer);
                        if (!engine.TestMode)
                        {
                            key.DeleteSubKeyTree(engine.Installationsoptionen.Installationsinstanznummer);
                        }
                    }
                    catch (Exception ex)
                    {
                        engine.Methoden.Logging.Exception("Fehler beim Entfernen des alten Instanzschlüssels in der Registry: " + ex.Message, ex);
                    }
                }

                //neuen Instanzschlüssel erstellen
                engine.Methoden.Logging.Log("Schreibe neuen Instanzschlüssel unter " + key.Name + " und Nummer " + engine.Installationsoptionen.Installationsinstanznummer);
                if (!engine.TestMode)
                {
                    try
                    {
                        //Sicherstellen, dass die Zahlen nicht von den vier Eigenständigen Produkten beansprucht sind
                        if (int.Parse(engine.Installationsoptionen.Installationsinstanznummer) < 31)
                        {
                            // The old-key deletion above already ran with the previous number, so
                            // a replaced number leaves that earlier subkey's removal tied to the
                            // old value.
                            engine.Installationsoptionen.Installationsinstanznummer = VorhandeneInstallationenHelper.FreieInstanznummer(engine.VorhandeneInstallationen).ToString();
                        }
                        IRegistry instEintrag = key.CreateKey(engine.Installationsoptionen.Installationsinstanznummer);
                        instEintrag.Write(SetupRegistryWert.Installationspfad, engine.Installationsoptionen.Installationspfad?.NormalizedPath);
                        // The invariant culture together with an explicit pattern keeps the stored
                        // date format the same on every system locale, e.g. "05.03.2024 14:07:09".
                        instEintrag.Write(SetupRegistryWert.Installationsdatum, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture));
                    }
                    catch (Exception ex)
                    {
                        engine.Methoden.Logging.Exception("Fehler beim Anlegen der Instanz in der Registry: " + ex.Message, ex);
                    }
                }
            }

            try
            {
                // The list starts from the packages PackageHelper.ZuInstallieren returns; packages
                // that belong to a standalone product instance are then removed from it.
                var installierteProdukte = PackageHelper.ZuInstallieren(engine.Packages, true);
                var eigenstaendigeEigeneProduktinstanzen = new Queue<Package>(installierteProdukte.Where(x => x.EigeneProduktInstanz != null).ToList());
                while (eigenstaendigeEigeneProduktinstanzen.Any())
                {
                    // For each package that has an EigeneProduktInstanz, every package the helper
                    // reports as belonging to it is removed from the installed list, so those do
                    // not end up in this instance's installation information.
                    var subQueue = new Queue<Package>(EigeneProduktinstanzHelper.HoleZugehoerigePackagesWennEigeneProduktinstanz(eigenstaendigeEigeneProduktinstanzen.Dequeue()).ToList());
                    while (subQueue.Any())
                    {
                        var zuLoeschenderPackage = subQueue.Dequeue();
                        installierteProdukte?.Remove(zuLoeschenderPackage);
                    }
                }

                // Runs after the registry steps and even in test mode; any exception here is
                // logged, and the registry changes above stay in place.
                PackageHelper.ErstelleInstallationsinformationen(engine, installierteProdukte, engine.Installationsoptionen.Installationspfad, bereitsInstalliert);
            }
            catch (Exception ex)
            {
                engine.Methoden.Logging.Exception("Fehler beim Erzeugen der Setupinformationsdatei: " + ex.Message, ex);
            }
        }

        #endregion

        #region registry

        public static List<Installation> HoleInstallierteInstanzen(Engine engine, ISetupExternalMethods externeMethoden, Func<List<Installation>, bool> funktionNachAuslesen = null, bool auchNichtDeinstallierbare = false, string registryKey = null)
        {
            //liest die Installationen der Relevanten Registry-Einträge aus, prüft auf Gültigkeit der Pfade
            externeMethoden.Logging.Log("Ermittle Installationen");
            // With no registryKey the setup's own product key is read; otherwise the given name is
            // appended to Software. Either way the key is opened writable, which the stale-entry
            // deletion below needs.
            var key = string.IsNullOrWhiteSpace(registryKey) ? HoleKeyAusRegistry(externeMethoden, IxveNorKey(engine.Setupinformationen.RegistryKeyName)) : HoleKeyAusRegistry(externeMethoden, Software + registryKey + @"\");
            List<Installation> liste = new List<Installation>();
            // These SuiteKeyName values name the separate keys under which standalone products
            // register their installations.
            List<string> eigenstaendigeRegistryKeys = engine.Setupinformationen.Packages.Where(p => !string.IsNullOrWhiteSpace(p.SuiteKeyName)).Select(p => p.SuiteKeyName).ToList(); //z.b. SLmobile oder SLprofil
            
            var eigenstaendigeInstallierteProdukte = HoleEigenstaendigeInstallierteProdukte(externeMethoden, eigenstaendigeRegistryKeys);

            if (key != null)
            {
                //#### Alle Subkeys der Registry durchlaufen ####
                foreach (var subkeystr in key.GetSubKeyNames())
                {
                    var subkey = key.OpenSubKey(subkeystr);
                    if (subkey == null) continue;

                    // An entry counts as MSI when it has any subkey other than "ProductCodes".
                    // Example: subkeys {"ProductCodes"} or none give Zip, while {"ProductCodes",
                    // "Msi1"} gives Msi.
                    Installation instanz = subkey.GetSubKeyNames().Any(x => x != "ProductCodes")
                        ? new Installation(subkey, PaketTyp.Msi, externeMethoden)
                        : new Installation(subkey, PaketTyp.Zip, externeMethoden);

                    //prüfen ob Pfad existiert, ansonsten löschen
                    try
                    {
                        // An entry with a non-empty path whose directory no longer exists is
                        // treated as stale: its registry tree and its file-database information
                        // are removed, and it is left out of the result.
                        if (!ComparablePath.IsNullOrEmpty(instanz.Installationspfad)
                            && !externeMethoden.FileSystem.DirectoryExists(instanz.Installationspfad))
                        {
                            subkey.Close();
                            key.DeleteSubKeyTree(instanz.RegistryInstanznummer);
                            externeMethoden.FileDatabase.RemoveInstallationsinformationen(instanz.RegistryInstanznummer, externeMethoden.Logging);
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                        // If the cleanup throws, only a message is logged and the entry falls
                        // through to the normal handling below.
                        externeMethoden.Logging.Log($"Subkey: {instanz.Instanznummer} von {instanz.Installationspfad} konnte nicht gelöscht werden...");
                    }
                    
                    // Entries without an instance number are never added to the result.
                    if (!string.IsNullOrEmpty(instanz.Instanznummer))
                    {
                        // Instances that are installed standalone suites are skipped unless they
                        // are uninstallable or the caller asks for non-uninstallable ones too.
                        if (!instanz.InstallierteEigenstaendigeSuite ||
                            instanz.DeinstallierbareEigenstaendigeSuite || auchNichtDeinstallierbare)
                        {
                            //EigenständigeProdukte mit InstalliertePodukte verknüpfen
                            var eigenstaendigesProdukt = eigenstaendigeInstallierteProdukte.FirstOrDefault(p => p.Installationspfad.IsEqual(instanz.Installationspfad));
                            if (eigenstaendigesProdukt != null)
                            {
                                instanz.ZugewieseneEigenstaendigeProdukte.Add(eigenstaendigesProdukt);
                                var produkte = instanz.InstallierteProdukteInfos.Where(p => p.Id == eigenstaendigesProdukt.Produkt).ToList();
                                // More than one matching product info is only logged; the first
                                // one is used.
                                if (produkte.Count > 1)
                                {
                                    externeMethoden.Logging.Log("Es wurden " + produkte.Count + " Produkt-Infos für das Eigenständige Produkt \"" + eigenstaendigesProdukt.Produkt + "\" gefunden (erwartet 0 oder 1).");
                                }
                                var produkt = produkte.FirstOrDefault();
                                // With no existing info for the standalone product, a new
                                // PackageInfo is added; otherwise the existing one takes over the
                                // product's version and name.
                                if (produkt == null)
                                {
                                    produkt = new PackageInfo(eigenstaendigesProdukt.Produkt, eigenstaendigesProdukt.Produkt, eigenstaendigesProdukt.Version, eigenstaendigesProdukt.InterneVersion, eigenstaendigesProdukt.SuitKeyName);
                                    instanz.InstallierteProdukteInfos.Add(produkt);
                                }
                                else
                                {
                                    produkt.Version = eigenstaendigesProdukt.Version;
                                    produkt.DisplayName = eigenstaendigesProdukt.Produkt;
                                }
                            }
                            liste.Add(instanz);

                            externeMethoden.Logging.Log("------------------------");
                            externeMethoden.Logging.Log(instanz.ToString());
                        }
                    }
                }
            }
            //eigenständige Produkte die keiner Instanz zugeordnet werden können, wie z.B. SP1, bekommen eine neue Instanznummer zugewiesen
            eigenstaendigeInstallierteProdukte.Where(p => liste.All(i => !ComparablePath.IsNullOrEmpty(i.Installationspfad) && !ComparablePath.IsNullOrEmpty(p.Installationspfad) && !i.Installationspfad.IsEqual(p.Installationspfad)))
                .ToList().ForEach(p =>
                {
                    // The filter above was materialised with ToList, so adding instances here does
                    // not change which products are handled. FreieInstanznummer does see the
                    // instances added in earlier iterations. If the list is still empty at this
                    // point, All is true and every standalone product gets its own instance.
                    p.Instanznummer = VorhandeneInstallationenHelper.FreieInstanznummer(liste).ToString();
                    // These instances are built from the standalone product alone and flagged with
                    // HatAlternativName.
                    var instanz = new Installation(p) {HatAlternativName = true};
                    liste.Add(instanz);

                    externeMethoden.Logging.Log("------------------------");
                    externeMethoden.Logging.Log(instanz.ToString());
                });

            // The callback runs on the finished list and its bool result is ignored.
            funktionNachAuslesen?.Invoke(liste);
            return liste;
        }

        /// <summary>
        /// Liest InstallationsInformationen für ein eigenständiges Produkt aus der Registry aus
        /// </summary>
        /// <param name="externeMethoden">Stellt Methoden für die Installation und die GUI bereit.</param>
        /// <param name="registryKeys">DemandInstallationInformationen</param>
        public static List<EinmaligeInstallation> HoleEigenstaendigeInstallierteProdukte(ISetupExternalMethods externeMethoden, List<string> registryKeys)
        {
            externeMethoden.Logging.Log("Ermittle eigenständige Produkt-Installationen");
            List<EinmaligeInstallation> liste = new List<EinmaligeInstallation>();
            // A null key list gives an empty result; each product key is opened read-only, and
            // missing keys are skipped.
            registryKeys?.ForEach(registryKey =>
            {
                var key = HoleKeyAusRegistry(externeMethoden, Software + registryKey + @"\", false);
                if (key != null)
                {
                    foreach (string subkeystr in key.GetSubKeyNames())
                    {
                        var subkey = key.OpenSubKey(subkeystr);
                        if (subkey == null) continue;

                        // The open subkey is handed to a new Installation and is not closed here.
                        liste.Add(new EinmaligeInstallation(new Installation(){RegistryKey = subkey}, externeMethoden));

                        externeMethoden.Logging.Log("------------------------");
                        externeMethoden.Logging.Log(subkeystr);
                    }
                }
            });
            return liste;
        }

        /// <summary>
        /// Every key access is logged with its hive, path and access mode. The hive defaults to
        /// LocalMachine, and writeable maps to ReadWriteSubTree, otherwise ReadSubTree.
        /// </summary>
        private static IRegistry HoleKeyAusRegistry(ISetupExternalMethods externeMethoden, string keyName, bool writeable = true, RegistryHive hive = RegistryHive.LocalMachine)
        {
            externeMethoden.Logging.Log($"Hole Registrykey aus {hive}\\{keyName} mit Schreibberechtigung: {writeable}");
            return externeMethoden.Registry.OpenKey(hive, keyName, writeable ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.ReadSubTree);
        }

        #endregion

        #region Remove Legacy SLmobile installations

        public static void EntferneAltenSLmobileSetupeintrag(ISetupExternalMethods methoden)
        {
            methoden.Logging.Log("Entferne alten SL.mobile Setupeintrag aus Programme und Features");
            // The same GUID key is removed from both the native and the WOW6432Node Uninstall path
            // regardless of OS bitness, unlike the Software property, which picks one.
            EntferneKeyAusRegistry(methoden, RegistryHive.LocalMachine, Uninstall, "{03A839FC-06CD-4AA8-8CF4-BBF01C06B261}");
            EntferneKeyAusRegistry(methoden, RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\"
                + @"Microsoft\Windows\CurrentVersion\Uninstall\", "{03A839FC-06CD-4AA8-8CF4-BBF01C06B261}");
        }

        public static void EntferneAlteSLmobileRegistryeintraege(ISetupExternalMethods methoden)
        {
            methoden.Logging.Log("Entferne alte SL.mobile Registry-Einträge");
            // As above, both registry views are cleaned; a missing parent key or subkey is simply
            // skipped by EntferneKeyAusRegistry.
            EntferneKeyAusRegistry(methoden, RegistryHive.LocalMachine, @"SOFTWARE\IxveNor Software", "SL.mobile");
            EntferneKeyAusRegistry(methoden, RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\IxveNor Software", "SL.mobile");
        }

        /// <summary>
        /// Entfernt alle alten SL.mobile Setup-Registry Einträge anhand der Installationspfade
        /// </summary>
        public static void EntferneSetupeintraegeAlterSetupsFuerPfad(ISetupExternalMethods methoden)
        {
            //gesuchte Pfade
            List<ComparablePath> backUpPaths = methoden.FileDatabase.GetBackUpPaths().Distinct().ToList();
            //finden in Programme und Funktionen
            Dictionary<string, string> setupEintraege = new Dictionary<string, string>();

            IRegistry uninstallKey = methoden.Registry.OpenKey(Microsoft.Win32.RegistryHive.LocalMachine, Uninstall);
            // Nothing is done when no backup paths are known or the Uninstall key cannot be
            // opened.
            if (!backUpPaths.Any() || uninstallKey == null) return;
            foreach (var x in uninstallKey.GetSubKeyNames())
            {
                IRegistry test = uninstallKey.OpenSubKey(x);
                // Only Inno Setup uninstall entries are considered, identified by their "Inno
                // Setup: App Path" value.
                if (test.GetValueNames().Contains("Inno Setup: App Path"))
                {
                    ComparablePath uninstallPath = new ComparablePath(test.GetValue("Inno Setup: App Path").ToString());
                    foreach (ComparablePath pfad in backUpPaths)
                    {
                        // A match records the uninstall subkey name together with its DisplayName,
                        // which is used only for the log message.
                        if (uninstallPath.IsEqual(pfad))
                        {
                            //entfernen errst wenn dasselbe wie im Sicherungsordner ist...
                            string diaplayname = test.GetValue("DisplayName").ToString();
                            setupEintraege.Add(x, diaplayname);
                        }
                    }
                }
            }
            // Deletion happens only after enumeration has finished, from the collected names.
            foreach (string x in setupEintraege.Keys)
            {
                methoden.Logging.Log("Entferne Setup von " + setupEintraege[x]);
                EntferneKeyAusRegistry(methoden, RegistryHive.LocalMachine, Uninstall, x);
            }
        }

        /// <summary>
        /// Despite its name, valueName is the subkey to delete; the delete runs only when the
        /// parent key opens and lists that subkey, so absent entries cause no error.
        /// </summary>
        private static void EntferneKeyAusRegistry(ISetupExternalMethods methoden, RegistryHive hive, string keyName, string valueName)
        {
            var registryKeys = methoden.Registry.OpenKey(hive, keyName, true, false);
            if (registryKeys != null && registryKeys.GetSubKeyNames().Contains(valueName))
            {
                registryKeys.DeleteSubKeyTree(valueName);
            }
        }


        #endregion
    }
}
