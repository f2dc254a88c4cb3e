/*
 * Keeps setup and uninstall data in LiteDB databases of three kinds. Setup databases are read from
 * streams to get the setup description, the uninstaller binary, payload files and a compressed
 * package database. A per-user installation database under LocalApplicationData stores each
 * installation's record, package list and package settings keyed by Instanznummer, and icons keyed
 * by name. A backup database in the installation folder records files before they are overwritten
 * and can write them back. Every method opens and disposes its own LiteDatabase, so no connection
 * outlives a call. Only the backup path and the 7-Zip path are kept between calls, and each is set
 * by one particular method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using LiteDB;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Enum;

namespace IxveNor.Setup.Share.Models.Archive
{
    /// <summary>
    /// The installation database path is fixed at construction. BackupDatabasePath and
    /// SevenZipExePath start unset and only get values once BackupFile and ExtractPackageDatabase
    /// have run on this same instance.
    /// </summary>
    public class SetupFileDatabase : ISetupFileDatabase, IFileDatabase
    {
        /// <summary>
        /// Builds the installation database path and creates its folder up front, so the later
        /// LiteDatabase calls on that path find the folder in place. When the folder lookup yields
        /// null, the null-conditional calls pass null on instead of throwing here.
        /// </summary>
        public SetupFileDatabase(ISetupExternalMethods methoden, ILogging logging)
        {
            Logging = logging;
            Methode = methoden;

            // For example, a LocalApplicationData folder of C:\Users\X\AppData\Local gives
            // C:\Users\X\AppData\Local\IxveNor_Uninstaller\IxveNorSetupDatabase.db.
            this.InstallationsDatabasePath = methoden.FileSystem.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)?.Combine("IxveNor_Uninstaller", "IxveNorSetupDatabase.db");
            methoden.FileSystem.DirectoryCreate(this.InstallationsDatabasePath?.GetDirectoryName());
        }

        private ComparablePath InstallationsDatabasePath { get; }
        private ISetupExternalMethods Methode { get; }

        private ILogging Logging { get; }

        /// <summary>
        /// Opens a setup database supplied as a stream and returns its setup description. The first
        /// InstallerSetup document is preferred, and the UninstallerSetup collection is only read
        /// when there is none. The result is null when both collections are empty or when opening
        /// or reading throws, and the exception is logged rather than rethrown.
        /// </summary>
        public ISetup GetSetupinformationen(System.IO.Stream stream)
        {
            try
            {
                using (var db = new LiteDatabase(stream))
                {
                    var collectionInstaller = db.GetCollection<InstallerSetup>();
                    Logging.Log($"Setupinformationen-Count: {collectionInstaller.Count()}");
                    // Only one document is used; any further InstallerSetup documents are ignored.
                    var installerSetup = collectionInstaller.FindAll().FirstOrDefault();
                    if (installerSetup != null) return installerSetup;

                    var collectionUninstaller = db.GetCollection<UninstallerSetup>();
                    Logging.Log($"Uninstaller Setupinformationen-Count: {collectionUninstaller.Count()}");
                    return collectionUninstaller.FindAll().FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                Logging.Exception("Fehler beim Laden von Setupinformationen", e);
            }

            return null;
        }

        /// <summary>
        /// Writes the file-storage entry with id "Uninstaller" to zielPfad. It logs through the
        /// logging argument instead of the field. A missing entry and any exception are only
        /// logged, so the caller gets no signal about whether a file was written.
        /// </summary>
        public void ExtractUninstaller(Stream databaseStream, ComparablePath zielPfad, ILogging logging)
        {
            try
            {
                using (var db = new LiteDatabase(databaseStream))
                {
                    var fileInfo = db.FileStorage.FindById("Uninstaller");
                    if (fileInfo != null)
                    {
                        logging.Log("Extrahiere Uninstaller.");
                        // The second argument lets an existing file at the target be overwritten.
                        fileInfo.SaveAs(zielPfad?.NormalizedPath, true);
                        logging.Log("Uninstaller entpackt.");
                    }
                    else
                    {
                        logging.Log("Dateiinformation für Uninstaller nicht gefunden!");
                    }
                }
            }
            catch (Exception e)
            {
                logging.Exception("Fehler beim Laden von Setupinformationen", e);
            }
        }

        /// <summary>
        /// Writes one installation into the installation database within a single session. The
        /// record goes in under its Instanznummer, and each icon goes in under its Name. Package
        /// settings are replaced only when given. When a package list is given, its statuses are
        /// taken from informationen.PackageInformationen and it is inserted or merged into the
        /// stored list. When the list is null but a stored list exists, only the stored statuses
        /// are refreshed.
        /// </summary>
        public void SaveInstallationsinformationen(Installationsinformationen informationen, List<Icon> icons, List<Package> packages, List<PackageEinstellungen> packageEinstellungen, ILogging logging)
        {
            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                var collectionInstallations = db.GetCollection<Installationsinformationen>();

                var identifier = informationen.Instanznummer;
                logging.Log("Identifier für Installationsinformationen: " + identifier);
                // Delete followed by Insert acts as an upsert, because LiteDB's Insert with an id
                // that already exists fails on the duplicate key.
                collectionInstallations.Delete(identifier);
                collectionInstallations.Insert(identifier, informationen);
                logging.Log("Eintrag für Installationsinformationen hinzugefügt");
                var collectionIcons = db.GetCollection<Icon>();
                logging.Log("Sichere Icons für Deinstallation");
                foreach (var icon in icons)
                {
                    // The icon collection is shared by all installations, so an icon saved here
                    // replaces any earlier icon with the same name, whatever installation stored
                    // it.
                    collectionIcons.Delete(icon.Name);
                    logging.Log("Icon: " + icon.Name);
                    collectionIcons.Insert(icon.Name, icon);
                }

                // Null leaves any stored settings for this instance as they are;
                // UpdateInstallationsinformationen relies on this.
                if (packageEinstellungen != null)
                {
                    var collectionInstallationsPackageEinstellungen = db.GetCollection<InstallationsPackagesEinstellungen>();
                    collectionInstallationsPackageEinstellungen.Delete(identifier);
                    collectionInstallationsPackageEinstellungen.Insert(identifier, new InstallationsPackagesEinstellungen{Identifier = identifier, Packages = packageEinstellungen});
                    logging.Log("Eintrag für Package Setup Einstellungen hinzugefügt");
                }

                var collectionInstallationsPackages = db.GetCollection<InstallationsPackages>();

                if (packages != null)
                {
                    // This changes the caller's Package objects in place. If PackageInformationen
                    // has Id "A" with Installiert true, package "A" becomes Installiert; packages
                    // not listed there keep the status they already had.
                    foreach (var packageInfo in informationen.PackageInformationen)
                    {
                        var package = packages.FirstOrDefault(x => x.Id == packageInfo.Id);
                        if (package != null)
                        {
                            package.AktuellerStatus = packageInfo.Installiert ? AktuellerStatus.Installiert : AktuellerStatus.Deinstalliert;
                        }
                    }

                    // With no stored list, the given list is inserted as it is. Otherwise the two
                    // are merged: unknown ids are appended, known ids only get their status
                    // copied, and stored packages missing from the argument stay.
                    var packagesInstallation = collectionInstallationsPackages.FindById(identifier);
                    if (packagesInstallation == null)
                    {
                        collectionInstallationsPackages.Insert(identifier, new InstallationsPackages{Identifier = identifier, Packages = packages});
                        logging.Log("Eintrag für Packages der Installation hinzugefügt");
                    }
                    else
                    {

                        foreach (var package in packages)
                        {
                            var existing =  packagesInstallation.Packages.FirstOrDefault(x => x.Id == package.Id);
                            if (existing == null)
                            {
                                packagesInstallation.Packages.Add(package);
                            }
                            else
                            {
                                existing.AktuellerStatus = package.AktuellerStatus;
                            }
                        }
                        collectionInstallationsPackages.Update(packagesInstallation);
                        logging.Log("Eintrag für Packages der Installation geupdatet");
                    }

                }
                else if (collectionInstallationsPackages.FindById(identifier) != null)
                {
                    var installationsPackages = collectionInstallationsPackages.FindById(identifier).Packages;
                    foreach (var packageInfo in informationen.PackageInformationen)
                    {
                        var package = installationsPackages.FirstOrDefault(x => x.Id == packageInfo.Id);
                        if (package != null)
                        {
                            package.AktuellerStatus = packageInfo.Installiert ? AktuellerStatus.Installiert : AktuellerStatus.Deinstalliert;
                        }
                    }
                    collectionInstallationsPackages.Delete(identifier);
                    collectionInstallationsPackages.Insert(identifier, new InstallationsPackages { Identifier = identifier, Packages = installationsPackages });
                    logging.Log("Eintrag für Packages der Installation aktualisiert");
                }
            }
        }

        /// <summary>
        /// Deletes this instance's record, package settings and package list. Icons are left alone
        /// because they are keyed by name and shared. An id that is not present just makes each
        /// Delete do nothing.
        /// </summary>
        public void RemoveInstallationsinformationen(string instanznummer, ILogging logging)
        {
            logging.Log("Entferne Installationsinformationen");
            logging.Log("Identifier für Installationsinformationen: " + instanznummer);
            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                db.GetCollection<Installationsinformationen>().Delete(instanznummer);
                db.GetCollection<InstallationsPackagesEinstellungen>().Delete(instanznummer);
                db.GetCollection<InstallationsPackages>().Delete(instanznummer);
            }

            logging.Log("Einträge aus Installationsinformationen entfernt");
        }

        /// <summary>
        /// Returns the stored package list for the instance, or a new empty list when none is
        /// stored, so the result is never null.
        /// </summary>
        public List<Package> LoadSetupinformationenPackages(string instanznummer, ILogging logging)
        {
            logging.Log("Lade Packages für Installation");
            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                var installationsPackages = db.GetCollection<InstallationsPackages>().FindById(instanznummer);
                logging.Log(installationsPackages == null
                    ? "Keine Packages gefunden"
                    : $"Packages gefunden: {installationsPackages.Packages.Count}");
                return installationsPackages?.Packages ?? new List<Package>();
            }
        }

        /// <summary>
        /// Returns every icon in the shared collection, whatever installation saved it; the result
        /// is empty when there are none.
        /// </summary>
        public List<Icon> LoadSetupinformationenIcons(ILogging logging)
        {
            var result = new List<Icon>();
            logging.Log("Lade Icons für Deinstallation");
            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                var icons = db.GetCollection<Icon>().FindAll().ToList();
                logging.Log($"Icons gefunden: {icons.Count}");
                result.AddRange(icons);
            }

            return result;
        }

        /// <summary>
        /// Passes null for packages and settings, so only the record and icons are written, stored
        /// settings are left alone and a stored package list only gets its statuses refreshed.
        /// </summary>
        public void UpdateInstallationsinformationen(Installationsinformationen informationen, List<Icon> icons, ILogging logging)
        {
            SaveInstallationsinformationen(informationen, icons, null, null, logging);
        }

        /// <summary>
        /// Returns null when no record is stored under this instance number.
        /// </summary>
        public Installationsinformationen LoadSetupinformationen(string instanznummer, ILogging logging)
        {
            logging.Log("Lade Packages für Installation");
            logging.Log("Identifier für Installationsinformationen: " + instanznummer);
            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                return db.GetCollection<Installationsinformationen>().FindById(instanznummer);
            }
        }

        /// <summary>
        /// Registers an installation that came without package data, building its package list from
        /// the package settings already stored for all installations. A stored record with version
        /// 18.2 or later causes an early return, and so does a version that cannot be parsed.
        /// Records from older versions are rebuilt. When the database holds no package settings at
        /// all, nothing is written, not even the record itself.
        /// </summary>
        public void SaveInstallation(Installationsinformationen informationen, ILogging logging)
        {
            var packages = new List<Package>();
            logging.Log("Prüfe, ob Installation bereits in der Installationsdatenbank: " + informationen.Instanznummer);
            List<PackageEinstellungen> setups;
            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                var collectionInstallations = db.GetCollection<Installationsinformationen>();
                var identifier = informationen.Instanznummer;
                logging.Log("Identifier für Installationsinformationen: " + identifier);
                var installation = collectionInstallations.FindById(identifier);
                if (installation != null)
                {
                    try
                    {
                        // Version needs at least major.minor, so null, "18" or text that is not a
                        // version throws, and the catch below then returns without saving.
                        var version = new Version(installation.Version);
                        // The && binds tighter than ||. So "18.1.5" gives Major 18 and Minor 1,
                        // which is rebuilt, while "18.2" and "19.0" both end the method here.
                        if (version.Major == 18 && version.Minor >= 2 || version.Major > 18)
                        {
                            logging.Log("Installation ist bereits in Datenbank enthalten");
                            return;
                        }
                        else
                        {
                            logging.Log("Es ist eine Installation vor 18.2 und wird deswegen immer geupdatet");
                        }
                    }
                    catch (Exception)
                    {
                        logging.Log("Fehler bei der Versionsermittlung");
                        return;
                    }
                }


                logging.Log("Es wurden keine Packages vorgegeben..");
                // Pools the settings of every installation. GroupBy followed by First keeps, for
                // each Typ, the entry that came first in enumeration order.
                var availableSetupinformationenPackageEinstellungen = db.GetCollection<InstallationsPackagesEinstellungen>().FindAll().SelectMany(x => x.Packages).ToList();

                setups = availableSetupinformationenPackageEinstellungen.GroupBy(x => x.Typ).Select(x => x.First()).ToList();

                logging.Log($"Zusammenfassung aus allen verfügbaren Packages wurde gebildet. Anzahl: {setups.Count}");
            }

            if (!setups.Any()) return;

            logging.Log("Installation ist nicht in Datenbank enthalten");
            foreach (var packageInfo in informationen.PackageInformationen)
            {
                // Settings are matched by comparing their Typ with the Id in the installation's
                // package information.
                var package = setups.FirstOrDefault(x => x.Typ == packageInfo.Id);
                if (package == null)
                {
                    logging.Log("Package zu Id '" + packageInfo.Id + "' nicht gefunden!");
                    continue;
                }
                logging.Log("Package zu Id '" + packageInfo.Id + "' gefunden.");
                try
                {
                    // The second argument is true when any pooled setting lists this package's Typ
                    // among its Einstellungen.Features. A Version value that cannot be parsed
                    // throws, and the catch below logs it and skips just this package.
                    var models = new Package(package, setups.Any(x => x.Einstellungen.Features.Contains(package.Typ)), new Version(packageInfo.Version))
                    {
                        Dateien = package.Dateien,
                        AktuellerStatus = packageInfo.Installiert ? AktuellerStatus.Installiert : AktuellerStatus.Deinstalliert
                    };

                    packages.Add(models);
                }
                catch (Exception e)
                {
                    logging.Exception("Fehler beim Erzeugen des Packages " + package.Typ, e);
                }
            }

            // An empty icon list means no icons are touched, and the pooled settings are stored as
            // this installation's package settings.
            SaveInstallationsinformationen(informationen, new List<Icon>(), packages, setups, logging);
        }

        /// <summary>
        /// Adds packages and settings that installations stored under older versions lack, and
        /// rewrites icons. It returns at once when the database file does not exist, so no database
        /// is created here. Installations with an empty Installationspfad are skipped. A stored
        /// list only gets additions when it already holds entries, so installations with nothing
        /// stored stay without a list.
        /// </summary>
        public void UpdateInstallationsinformationenFuerAeltereInstallationen(List<Package> packages, List<PackageEinstellungen> einstellungen, List<Icon> icons, ILogging logging)
        {
            if(!Methode.FileSystem.Exists(InstallationsDatabasePath)) return;

            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                var collectionInstallations = db.GetCollection<Installationsinformationen>();
                var collectionInstallationsPackages = db.GetCollection<InstallationsPackages>();
                var collectionInstallationsPackagesEinstellungen = db.GetCollection<InstallationsPackagesEinstellungen>();

                foreach (var installation in collectionInstallations.FindAll().Where(x=> !ComparablePath.IsNullOrEmpty(x.Installationspfad)))
                {
                    var identifier = installation.Instanznummer;

                    // When no document exists, FindById returns null and reading Packages throws;
                    // the helper logs this and returns an empty list, so the branch below is
                    // skipped.
                    var packageEinstellungen = FindPackageEinstellungenOrEmpty(collectionInstallationsPackagesEinstellungen, identifier, logging);
                    if (packageEinstellungen.Any())
                    {
                        //Noch nicht eingetragenes hinzufügen
                        foreach (var packageInfo in installation.PackageInformationen)
                        {
                            // Only ids absent from the stored settings are added, taken from the
                            // einstellungen argument; ids the argument lacks are skipped.
                            if (packageEinstellungen.All(x => x.Typ != packageInfo.Id))
                            {
                                logging.Log($"Update Package Einstellungen {packageInfo.Id} für Installation {installation.Installationspfad}");
                                var package = einstellungen.FirstOrDefault(x => x.Typ == packageInfo.Id);
                                if (package != null)
                                {
                                    logging.Log("Package Einstellungen geupdatet");
                                    packageEinstellungen.Add(package);
                                }
                            }
                        }

                        collectionInstallationsPackagesEinstellungen.Delete(identifier);
                        collectionInstallationsPackagesEinstellungen.Insert(identifier, new InstallationsPackagesEinstellungen { Identifier = identifier, Packages = packageEinstellungen });
                    }

                    var installationsPackages = FindPackagesOrEmpty(collectionInstallationsPackages, identifier, logging);
                    if (installationsPackages.Any())
                    {
                        //Noch nicht eingetragenes hinzufügen
                        foreach (var packageInfo in installation.PackageInformationen)
                        {
                            if (installationsPackages.All(x => x.Id != packageInfo.Id))
                            {
                                logging.Log($"Update Package {packageInfo.Id} für Installation {installation.Installationspfad}");
                                var package = packages.FirstOrDefault(x => x.Id == packageInfo.Id);
                                if (package != null)
                                {
                                    logging.Log("Package geupdatet");
                                    package.AktuellerStatus = packageInfo.Installiert ? AktuellerStatus.Installiert : AktuellerStatus.Deinstalliert;
                                    installationsPackages.Add(package);
                                }
                            }
                        }

                        collectionInstallationsPackages.Delete(identifier);
                        collectionInstallationsPackages.Insert(identifier, new InstallationsPackages { Identifier = identifier, Packages = installationsPackages });
                    }


                    logging.Log("Update Icons");
                    var collectionIcons = db.GetCollection<Icon>();
                    // Sitting inside the installation loop, the icons are rewritten once per
                    // installation; the result is the same as writing them once.
                    foreach (var icon in icons)
                    {
                        collectionIcons.Delete(icon.Name);
                        logging.Log("Icon: " + icon.Name);
                        collectionIcons.Insert(icon.Name, icon);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored package list, or an empty list after logging when no document exists
        /// for the identifier or the read throws.
        /// </summary>
        private List<Package> FindPackagesOrEmpty(ILiteCollection<InstallationsPackages> collection, string identifier, ILogging logging)
        {
            try
            {
                return collection.FindById(identifier).Packages;
            }
            catch (Exception e)
            {
                logging.Exception("FindPackage '"+ identifier + "' failed",e);
            }
            return new List<Package>();
        }

        /// <summary>
        /// Works like FindPackagesOrEmpty, but for the package settings collection.
        /// </summary>
        private List<PackageEinstellungen> FindPackageEinstellungenOrEmpty(ILiteCollection<InstallationsPackagesEinstellungen> collection, string identifier, ILogging logging)
        {
            try
            {
                return collection.FindById(identifier).Packages;
            }
            catch (Exception e)
            {
                logging.Exception("FindPackage '" + identifier + "' failed", e);
            }
            return new List<PackageEinstellungen>();
        }

        /// <summary>
        /// Merges the package settings of all installations that have a non-empty Installationspfad
        /// and a stored settings document. Installations are ordered by Installationsdatum, oldest
        /// first, and only the first setting seen for each Typ is kept. So when the 2019 and 2021
        /// installations both have Typ "X", the 2019 entry wins.
        /// </summary>
        public List<PackageEinstellungen> LoadSetupinformationenPackageEinstellungen(ILogging logging)
        {
            var existingPackages = new List<PackageEinstellungen>();
            logging.Log("Lade Installationen");
            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                var availableInstallations = db.GetCollection<Installationsinformationen>().FindAll().ToList();
                logging.Log($"Gefundene Installationen: {availableInstallations.Count}");
                var availableInstallationsPackageEinstellungen = db.GetCollection<InstallationsPackagesEinstellungen>().FindAll().ToList();

                foreach (var installation in availableInstallations.OrderBy(x => x.Installationsdatum).Where(x => !ComparablePath.IsNullOrEmpty(x.Installationspfad)))
                {
                    var installationsPackagesEinstellungen = availableInstallationsPackageEinstellungen.FirstOrDefault(x => x.Identifier == installation.Instanznummer);
                    if (installationsPackagesEinstellungen == null) continue;
                    foreach (var packageEinstellung in installationsPackagesEinstellungen.Packages)
                    {
                        if (!existingPackages.Any(x => x.Typ == packageEinstellung.Typ))
                        {
                            existingPackages.Add(packageEinstellung);
                        }
                    }
                }

                logging.Log($"Anzahl aller Packages in Installationen: {existingPackages.Count}");
            }

            return existingPackages;
        }

        /// <summary>
        /// Returns the stored settings for one instance, or a new empty list, so the result is
        /// never null.
        /// </summary>
        public List<PackageEinstellungen> LoadSetupinformationenPackageEinstellungen(string instanznummer, ILogging logging)
        {
            logging.Log("Laden Package Informationen für: " + instanznummer);
            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                var installationsPackages = db.GetCollection<InstallationsPackagesEinstellungen>().FindById(instanznummer);

                var packageEinstellungen = installationsPackages?.Packages ?? new List<PackageEinstellungen>();

                logging.Log($"Anzahl Packageinformationen: {packageEinstellungen.Count}");

                return packageEinstellungen;
            }

        }

        /// <summary>
        /// True when the installation database holds at least one installation record.
        /// </summary>
        public bool InstallationenVorhanden()
        {
            using (var db = new LiteDatabase(InstallationsDatabasePath?.NormalizedPath))
            {
                return db.GetCollection<Installationsinformationen>().FindAll().Any();
            }
        }

        /// <summary>
        /// Copies one payload file out of a setup database stream into tempFilePath. The metadata
        /// is first looked up by the identifier derived from the full path, then by the bare file
        /// name. Its FileIdentifier is then resolved in file storage, and the stored content is
        /// streamed to disk through ExtractFileFromStream. The result is the path that call
        /// reports, or null for a null stream, any failed lookup or an exception.
        /// </summary>
        public ComparablePath ExtractPayload(Stream stream, ComparablePath fileName, ComparablePath tempFilePath, ISetupExternalMethods methoden, Func<string, string> uebersetzung, Action<Action<string>, Func<string, string>, TempFolderChangeResult> entpackenNichtMoeglichAction)
        {
            if (stream == null)
            {
                Logging.Log("Stream des FileStorage nicht gefunden");
                return null;
            }

            try
            {
                using (var db = new LiteDatabase(stream))
                {
                    var fileCollection = db.GetCollection<FilePayload>();

                    // The FilePayload is built only to read the PayloadIdentifier it computes for
                    // the given path.
                    var fileInfoName = new FilePayload(fileName?.NormalizedPath).PayloadIdentifier;

                    Logging.Log("Suche nach Payload mit ID: " + fileInfoName);

                    var metaInfo = fileCollection.FindById(fileInfoName);
                    if (metaInfo == null)
                    {
                        var shortFileName = fileName?.GetFileName()?.NormalizedPath;

                        Logging.Log("Payload via ID nicht gefunden. Suche nach Dateinamen: " + shortFileName);

                        // The fallback compares FileName with just the name part, for example
                        // "tool.dll" out of "C:\src\bin\tool.dll", and takes the first match if
                        // there are several.
                        metaInfo = fileCollection.Find(x => x.FileName == shortFileName).FirstOrDefault();

                        if (metaInfo == null)
                        {
                            Logging.Log("Datei in Datenbank nicht gefunden");
                            return null;
                        }
                    }

                    var fileInfo = db.FileStorage.FindById(metaInfo.FileIdentifier);

                    if (fileInfo == null)
                    {
                        Logging.Log($"Fileinfo für {fileName} mit ID {metaInfo.FileIdentifier} in Datenbank nicht gefunden");
                        return null;
                    }

                    // The read stream is disposed once ExtractFileFromStream returns, whatever it
                    // returned.
                    using (var streamFromDatabase = fileInfo.OpenRead())
                    {
                        var zielDatei = methoden.FileSystem.ExtractFileFromStream(streamFromDatabase, tempFilePath, methoden, uebersetzung, entpackenNichtMoeglichAction);
                        Logging.Log($"Datei nach {zielDatei} extrahiert.");
                        return zielDatei;
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Exception("Fehler beim Extrahieren der Datei", e);
            }

            return null;
        }

        /// <summary>
        /// Set only by ExtractPackageDatabase, and read by CleanInstallation.
        /// </summary>
        private ComparablePath SevenZipExePath { get; set; }

        /// <summary>
        /// Deletes the 7-Zip executable that ExtractPackageDatabase recorded, and logs when no file
        /// exists at that path.
        /// </summary>
        public void CleanInstallation(Action<string> log)
        {
            log($"Prüfe ob Datei '{SevenZipExePath}' existiert.");
            if (Methode.FileSystem.Exists(SevenZipExePath))
            {
                log("Entferne Datei..");
                Methode.FileSystem.Delete(SevenZipExePath);
            }
            else
            {
                log("Datei existiert nicht.");
            }
        }

        /// <summary>
        /// Decompresses the package database stream into TempPfad, using "tempFile.temp" there as
        /// the Compression helper's temp file. It keeps the helper's ExePath so CleanInstallation
        /// can delete it later. Returns false for a null stream or an exception, both logged
        /// through the field logger.
        /// </summary>
        public bool ExtractPackageDatabase(Stream stream, IExtractPackageDatabase extractModel, ILogging logging)
        {
            if (stream == null)
            {
                Logging.Log("Stream des FileStorage nicht gefunden");
                return false;
            }

            try
            {
                var compression = new Compression(Methode, extractModel.TempPfad, extractModel.TempPfad?.Combine("tempFile.temp"));
                compression.DecompressFile(extractModel.TempPfad, stream, logging);
                SevenZipExePath = compression.ExePath;
                return true;
            }
            catch (Exception e)
            {
                Logging.Exception("Fehler beim Extrahieren der Dateidatenbank", e);
            }

            return false;
        }

        /// <summary>
        /// Finds model.FileIdentifier in the preloaded storage list and writes that entry to
        /// ZielPfad combined with ZielDateiname. Returns true once written. Returns false when the
        /// id is not in the list or when any step throws, and the error is logged.
        /// </summary>
        public bool ExtractFile(List<LiteFileInfo<string>> filesInDb, IExtractFile model, ILogging logging)
        {
            var fileInDb = filesInDb.FirstOrDefault(x => x.Id == model.FileIdentifier);

            Logging.Log("Ergebnis der Dateisuche in der Datenbank:" + (fileInDb != null));

            if (fileInDb != null)
            {
                var path = model.ZielPfad?.Combine(model.ZielDateiname);
                Logging.Log("Datei gefunden, wird an Zielort verschoben");
                try
                {
                    // A file already at the target is removed before the new one is written.
                    if (Methode.FileSystem.Exists(path))
                    {
                        Methode.FileSystem.Delete(path);
                    }

                    // This check and creation run on the target path itself, before anything is
                    // written to it.
                    if (!Methode.FileSystem.DirectoryExists(path, true))
                    {
                        Methode.FileSystem.DirectoryCreate(path, true);
                    }

                    // For a target like "...\bin\tool" the entry is saved as "...\bin\tool.temp"
                    // and then moved to "...\bin\tool". A target like "...\bin\app.exe" is written
                    // directly.
                    if (string.IsNullOrEmpty(path?.GetExtension(true)))
                    {
                        //Wenn es eine Datei ist (und keine Datei mit '.' im Namen), dann in temp speichern, dann umbenennen
                        Methode.FileSystem.DirectoryDelete(path, logging.Exception);
                        fileInDb.SaveAs(path?.NormalizedPath+ ".temp", true);
                        Methode.FileSystem.Move(new ComparablePath(path?.NormalizedPath + ".temp"), new ComparablePath(path?.NormalizedPath, true), logging.Exception);
                    }
                    else
                    {
                        fileInDb.SaveAs(path?.NormalizedPath, true);
                    }
                }
                catch (Exception e)
                {
                    logging.Exception($"Fehler beim Entpacken einer Datei '{path}'", e);
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes "temp.db" in TempPfad. Returns true only when the file existed and was deleted,
        /// and logs when it was absent.
        /// </summary>
        public bool DeletePackageDatabase(IExtractPackageDatabase extractModel, ILogging logging)
        {
            var tempPath = extractModel.TempPfad?.Combine("temp.db");
            if (Methode.FileSystem.Exists(tempPath))
            {
                Methode.FileSystem.Delete(tempPath);
                return true;
            }

            logging.Log($"Datei '{tempPath}' existiert nicht.");
            return false;
        }

        /// <summary>
        /// The first non-empty path wins, so later calls with other installation folders keep using
        /// the first backup database.
        /// </summary>
        private void SetBackupFilePath(ComparablePath path)
        {
            if (ComparablePath.IsNullOrEmpty(BackupDatabasePath))
            {
                BackupDatabasePath = path;
            }
        }
        private ComparablePath BackupDatabasePath { get; set; }

        /// <summary>
        /// Records a file once before it is changed, keyed by its source path. A path already
        /// recorded returns true without any change. A file that does not exist yet is recorded
        /// without a stored copy, which marks it as newly created. An existing file is uploaded to
        /// file storage under a new GUID. Returns false only when an exception is caught.
        /// </summary>
        public bool BackupFile(ComparablePath installationsverzeichnis, ComparablePath quellPfad, BackupFileType filetype, Action<string> log)
        {
            // An installation folder of C:\App gives C:\App\sicherung.temp as the backup database,
            // as long as none was set before.
            SetBackupFilePath(installationsverzeichnis?.Combine("sicherung.temp"));
            using (var db = new LiteDatabase(BackupDatabasePath?.NormalizedPath))
            {
                try
                {
                    var storage = db.GetCollection<BackupFileModel>();
                    //Prüfen ob bereits eine Sicherung der Datei vorliegt
                    if (storage.FindById(quellPfad?.NormalizedPath) != null)
                    {
                        log("Die Datei wurde bereits gesichert");
                        return true;
                    }

                    //Wenn Datei am Ursprungsort nicht existiert, dann wurde sie neu angelegt. Vermerken wir einfach in der Datenbank
                    if (!Methode.FileSystem.Exists(quellPfad))
                    {
                        log("Die Datei existiert noch nicht, wird als neu angelegte Datei vermerkt.");
                        // With no explicit id, Insert takes Quellpfad as the document id through
                        // its BsonId attribute.
                        storage.Insert(new BackupFileModel { Quellpfad = quellPfad?.NormalizedPath, BackupFileType = filetype });
                        return true;
                    }

                    // A fresh GUID gives every stored copy its own file-storage id, apart from the
                    // source path.
                    var identifier = Guid.NewGuid().ToString();

                    //Sicherung der Datei vornehmen
                    db.FileStorage.Upload(identifier, quellPfad?.NormalizedPath);
                    storage.Insert(new BackupFileModel { Quellpfad = quellPfad?.NormalizedPath, FileIdentifier = identifier, BackupFileType = filetype });
                    log($"Datei '{quellPfad}' gesichert mit ID '{identifier}'");
                    return true;
                }
                catch (Exception e)
                {
                    log("Fehler bei der Sicherung: " + e.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the distinct folders of all recorded source paths, for example C:\App\bin for
        /// C:\App\bin\a.dll. The list is empty when BackupFile has not yet run on this instance.
        /// </summary>
        public List<ComparablePath> GetBackUpPaths()
        {
            if (string.IsNullOrWhiteSpace(BackupDatabasePath?.NormalizedPath)) return new List<ComparablePath>();
            using (var db = new LiteDatabase(BackupDatabasePath?.NormalizedPath))
            {
                return db.GetCollection<BackupFileModel>().FindAll().Select(x=> new ComparablePath(Path.GetDirectoryName(x.Quellpfad))).Distinct().ToList();
            }
        }

        /// <summary>
        /// Returns the recorded entries of one type, including those marked as newly created; the
        /// list is empty when no backup path is set.
        /// </summary>
        public List<BackupFileModel> GetBackUps(BackupFileType type)
        {
            if (string.IsNullOrWhiteSpace(BackupDatabasePath?.NormalizedPath)) return new List<BackupFileModel>();
            using (var db = new LiteDatabase(BackupDatabasePath?.NormalizedPath))
            {
                return db.GetCollection<BackupFileModel>().FindAll().Where(x=>x.BackupFileType == type).ToList();
            }
        }

        /// <summary>
        /// Writes the stored copy back over its source path. It returns silently when no backup
        /// database is set. A failure while saving is only reported through log.
        /// </summary>
        public void ExtractBackup(BackupFileModel backupModel, Action<string> log)
        {
            if (string.IsNullOrWhiteSpace(BackupDatabasePath?.NormalizedPath)) return;

            using (var db = new LiteDatabase(BackupDatabasePath?.NormalizedPath))
            {
                log("Suche Datei mit Identifier: " + backupModel.FileIdentifier);
                var file = db.FileStorage.FindById(backupModel.FileIdentifier);
                var restorePath = backupModel.Quellpfad;
                log("Wiederherstellungspfad: " + restorePath);

                try
                {
                    file.SaveAs(restorePath, true);
                }
                catch (Exception e)
                {
                    log("Fehler bei der Wiederherstellung der Datei: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Deletes the backup database file if it exists; BackupDatabasePath keeps its value
        /// afterwards.
        /// </summary>
        public void DeleteBackupDatabase()
        {
            if (Methode.FileSystem.Exists(BackupDatabasePath))
            {
                Methode.FileSystem.Delete(BackupDatabasePath);
            }
        }

        /// <summary>
        /// One document per installation, keyed by Instanznummer, holding that installation's
        /// package list.
        /// </summary>
        private class InstallationsPackages
        {
            [BsonId]
            public string Identifier { get; set; }
            public List<Package> Packages { get; set; }
        }

        /// <summary>
        /// One document per installation, keyed by Instanznummer, holding that installation's
        /// package settings.
        /// </summary>
        private class InstallationsPackagesEinstellungen
        {
            [BsonId]
            public string Identifier { get; set; }

            public List<PackageEinstellungen> Packages { get; set; }
        }

        /// <summary>
        /// One record per backed-up file, keyed by source path. FileIdentifier names the stored
        /// copy and stays empty for files that did not exist at backup time. NeuAngelegteDatei
        /// reports that case, and BsonIgnore keeps it out of the stored document.
        /// </summary>
        public class BackupFileModel
        {
            [BsonId]
            public string Quellpfad { get; set; }
            public string FileIdentifier { get; set; }
            public BackupFileType BackupFileType { get; set; }

            [BsonIgnore]
            public bool NeuAngelegteDatei => string.IsNullOrEmpty(FileIdentifier);
        }

        /// <summary>
        /// GetBackUps filters on this type to list file backups and icon backups separately.
        /// </summary>
        public enum BackupFileType
        {
            File,
            Icon
        }

    }
}
