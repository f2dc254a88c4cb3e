/*
 * Builds the LiteDB databases for a setup. AddFilesToProductTable expands the Datei entries into
 * single files, optionally merges them across entries, and uploads each file into the package
 * database under an identifier built from an MD5 hash. It then records the product's ArchiveInfo
 * and CompressFileStats in the builder database, keyed by product type. Payload files go into a
 * separate payload database with one FilePayload record per PayloadIdentifier. The
 * CompressFileStats property is shared state: it must be assigned first (by
 * PackageBereitsVorhanden, LoadCompressFileStats or its setter) and is then increased by the
 * upload and compression methods. The uninstaller has to be stored with AddUninstallerToDatabase
 * before InsertUninstaller can copy it.
 */
using LiteDB;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Enum.Builder;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Interfaces.Builder;
using IxveNor.Setup.Share.Models.Packages;
using static IxveNor.Setup.Share.Models.Packages.Dateisammlung;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Archive
{
    /// <summary>
    /// Logik zum Bauen einer LiteDb-Dateidatenbank
    /// </summary>
    public class BuilderFileDatabase : IBuilderFileDatabase {
        private IBuilderLogging Logger { get; }
        private IFileSystem FileSystem { get; }



        /// <summary>
        /// Target database for AddFilesToProductTable; it is only assigned through
        /// SetSetupFileDatabase or the setter, so one of them must run before files are added.
        /// </summary>
        public ComparablePath PackageFileDatabasePath { get; set; }
        /// <summary>
        /// Database used by every payload method: adding, listing, removing and identifier lookup.
        /// </summary>
        public ComparablePath PayloadFileDatabasePath { get; set; }
        private ICompression Compression { get; }
        private ILiteDb LiteDb { get; }
        public BuilderFileDatabase(IBuilderLogging logging,
                                   IFileSystem fileSystem,
                                   ICompression compression,
                                   ILiteDb liteDb,
                                   ComparablePath payloadFileDatabasePath,
                                   ComparablePath builderDatabasePath)
        {
            Logger = logging;
            FileSystem = fileSystem;
            Compression = compression;
            LiteDb = liteDb;
            PayloadFileDatabasePath = payloadFileDatabasePath;
            BuilderDatabasePath = builderDatabasePath;
        }

        /// <summary>
        /// LiteDB file holding the ArchiveInfo and CompressFileStats collections and the
        /// "Uninstaller" entry in file storage; stats are keyed by product type in
        /// AddFilesToProductTable and by database path in CompressFile.
        /// </summary>
        private ComparablePath BuilderDatabasePath { get; }


        public void SetSetupFileDatabase(ComparablePath databasePath) {
            PackageFileDatabasePath = databasePath;
        }

        /// <summary>
        /// Fügt die übergebenen Dateien in die LocalFileDatabase ein und trägt diese auch in das ProduktArchiv XML ein
        /// </summary>
        public void AddFilesToProductTable(ArchiveInfo info, List<Datei> dateien,
                                           Dictionary<string, List<ProductFile>> erzeugtePackages,
                                           FileMergeMode mode = FileMergeMode.All) {
            Logger.Konsole(string.Empty);
            Logger.Konsole($"Sammle Dateien für {info.ProduktTyp}. Elementanzahl: {dateien.Count}");
            foreach (Datei d in dateien) {
                Logger.Konsole($"-> {d.QuellPfad}");
            }

            try {
                // Expansion runs before the package database is opened, so an invalid entry raises
                // FileLoadException before any file has been uploaded.
                var dateien2 = CreateSingleFilesList(dateien, mode);

                // One database connection serves the whole batch and is disposed after the last
                // file, before the builder database is written.
                using (var packageDatabase = new EinbettbareLiteDatabase(PackageFileDatabasePath?.NormalizedPath)) {
                    // Dateien für Software in Archiv einfügen und MD5-Prüfsummen einfügen
                    foreach (Datei datei in dateien2) {
                        // The same hash-based identifier is used as the storage key in
                        // CopyInDatabase and for comparison against ProductFile.FileIdentifier of
                        // packages built earlier.
                        string identifier = FileDatabaseHelper.CreateMd5HashIdentifier(FileSystem, datei.QuellPfad);

                        Logger.Log(datei.QuellPfad?.NormalizedPath, LogLevel.Debug);

                        bool ignorieren = false;

                        // A file is skipped when any listed package type already built holds a
                        // file with the same identifier; for example, IgnoriereDateiWennBereitsIn
                        // ["Client"] with a matching identifier in erzeugtePackages["Client"]
                        // skips it. Types not present in the dictionary are ignored.
                        if (datei.IgnoriereDateiWennBereitsIn != null && datei.IgnoriereDateiWennBereitsIn.Any()) {
                            foreach (string packageTyp in datei.IgnoriereDateiWennBereitsIn) {
                                if (erzeugtePackages.ContainsKey(packageTyp)) {
                                    if (erzeugtePackages[packageTyp].Any(x => x.FileIdentifier == identifier)) {
                                        ignorieren = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!ignorieren) {
                            // Each file yields its own small ArchiveInfo, which is passed to
                            // info.Add on the product's info.
                            info.Add(AddFileToDatabase(packageDatabase, identifier, datei));
                        }
                    }
                }

            } catch (FileLoadException ex) {
                // Code um FehlerCode aus inner Exception im DataProperty mitzugeben
                Logger.LogError(ex.Message);
                Logger.LogError(ex.StackTrace);
                // Wraps the error in a TaskCanceledException with the original as inner exception
                // and carries over the "FehlerCode" entry that CreateSingleFilesList attaches.
                var taskCanceledException = new TaskCanceledException(ex.Message, ex) ;
                    if (ex.Data.Contains("FehlerCode")) {
                        taskCanceledException.Data.Add("FehlerCode", ex.Data["FehlerCode"]);
                    }
                
                throw taskCanceledException;
            } catch (Exception ex) {

                // All other errors are converted with the general ArchivErzeugungFehler code; the
                // inner exception and stack trace passed are those of ex, not ex itself.
                throw ExceptionHelper.CreateTaskCanceledException(ex.Message, FehlerCodes.ArchivErzeugungFehler, ex.InnerException, ex.StackTrace);
            }

            // Reached only when collecting and uploading succeeded. The stored CompressionString
            // is what PackageBereitsVorhanden later compares to decide whether the package can be
            // reused.
            using (var db = new LiteDatabase(BuilderDatabasePath?.NormalizedPath)) {
                var infoCollection = db.GetCollection<ArchiveInfo>();
                infoCollection.Insert(info.ProduktTyp, info);

                CompressFileStats.CompressionString = Compression.CompressionParameter;
                var statsCollection = db.GetCollection<CompressFileStats>();
                statsCollection.Insert(info.ProduktTyp, CompressFileStats);
            }
        }

        /// <summary>
        /// Erstellt eine Liste von einzelnen Dateien anhand ein Liste von Datei Objekten.
        /// Da es möglich ist, nicht nur einzelne Dateien anzugeben, sondern auch ganze Ordner rekursiv einsammeln zu lassen mittels **, kann eine Datei mehrfach vorkommen.
        /// Alle Dateien, die auf ** enden, werden Rekursiv betrachtet. Basierend auf diese Datei werden alle Dateien in dem übergeordneten Ordner eingesammelt.
        /// Alle Dateien, die *.endung - Filter haben, sammeln die Dateien des angegebenen Ordners ein (Merge-Modus)
        /// 
        /// WICHTIG!!!! DER MERGEMODUS passiert nach dem einsammeln der einzelnen Dateien. Es sei also die richtige Reihenfolge beim Einsammeln der Dateien zu beachten!!!!
        /// 
        /// </summary>
        private List<Datei> CreateSingleFilesList(List<Datei> dateien, FileMergeMode mode) {
            List<Datei> dateiList = new List<Datei>();

            foreach (var datei in dateien)
            {
                Logger.Log($"Lade Eintrag {datei.QuellPfad}", LogLevel.Debug);

                // A missing source path fails the whole batch with DateiNichtGefunden, which
                // AddFilesToProductTable passes on in its TaskCanceledException.
                if (datei.QuellPfad == null) {
                    throw new FileLoadException("Es wurde kein Quellpfad für die Datei(en) angegeben.") { Data = { { "FehlerCode", FehlerCodes.DateiNichtGefunden } } };
                }

                // The source path is split into a name and a directory; a directory part ending in
                // "**" switches collection to recursive.
                ComparablePath dateiName = datei.QuellPfad?.GetFileName();
                ComparablePath einsammelVerzeichnis = datei.QuellPfad?.GetDirectoryName();
                bool? ordnerNachUnten = einsammelVerzeichnis?.EndsWith("**");
                ComparablePath zielVerzeichnis = datei.XmlZielPfad;

                // ordnerNachUnten is null only when the directory part is null, so both an empty
                // name and a path without a directory are rejected here.
                if (ComparablePath.IsNullOrEmpty(dateiName) || ordnerNachUnten == null) {
                    throw new FileLoadException($"Der Dateipfad {datei.QuellPfad} ist ungültig.") { Data = { { "FehlerCode", FehlerCodes.DateiNichtGefunden } } };
                }

                // Prüfen, ist ein Name mit Wildcard angegeben
                if (dateiName?.StartsWith("*.") == true)  {
                    // In recursive mode the "**" marker is removed from the directory before
                    // searching all subdirectories; otherwise only the given directory itself is
                    // searched.
                    var pfade = ordnerNachUnten == true ? FileSystem.DirectoryGetFiles(einsammelVerzeichnis?.Remove("**"), dateiName?.NormalizedPath, SearchOption.AllDirectories).ToList() : 
                                                          FileSystem.DirectoryGetFiles(einsammelVerzeichnis, dateiName?.NormalizedPath, SearchOption.TopDirectoryOnly).ToList();

                    // An empty result only produces a warning; the loop below then adds nothing
                    // for this entry.
                    if ((pfade?.Any()).GetValueOrDefault() == false ){
                        Logger.AddWarning($"Im angegebenen Pfad '{einsammelVerzeichnis}' sind keine Dateien zum einsammeln vorhanden.");
                    }

                    if (datei.IgnoriereExtensions != null && datei.IgnoriereExtensions.Any()) {
                        // Extensions are compared without their leading dot, so an
                        // IgnoriereExtensions entry "pdb" removes "a.pdb".
                        pfade.RemoveAll(x => datei.IgnoriereExtensions.Contains(x?.GetExtension(true)?.Trim('.')));

                        if ((pfade?.Any()).GetValueOrDefault() == false) {
                            Logger.AddWarning($"Nach der Filterung für Dateiendungen '{string.Join(",", datei.IgnoriereExtensions)}' sind im angegebenen Pfad '{einsammelVerzeichnis}' keine Dateien zum einsammeln mehr vorhanden.");
                        }
                    }

                    ComparablePath basisVerzeichnis = null;

                    // The base directory is computed from the list after extension filtering but
                    // before regex filtering, and it has to exist, otherwise OrdnerNichtGefunden
                    // is raised.
                    if (datei.ErhalteUnterverzeichnisse) {
                        basisVerzeichnis = FileSystem.GetBaseDirectoryOfDirectories(pfade, einsammelVerzeichnis);

                        if (!FileSystem.DirectoryExists(basisVerzeichnis)) {
                            throw new FileLoadException($"Basisordner für Dateien nicht gefunden {basisVerzeichnis}") { Data = { { "FehlerCode", FehlerCodes.OrdnerNichtGefunden } } };
                        }
                    }

                    // The regex is matched against the file name only, not against the directory.
                    if (!string.IsNullOrEmpty(datei.DateinamenRegex?.ToString())) {
                        pfade = pfade.Where(x => datei.DateinamenRegex.IsMatch(x?.GetFileName()?.NormalizedPath)).ToList();

                        if ((pfade?.Any()).GetValueOrDefault() == false){
                            Logger.AddWarning($"Nach der Filterung über Regex '{datei.DateinamenRegex}' sind im angegebenen Pfad '{einsammelVerzeichnis}' keine Dateien zum einsammeln mehr vorhanden.");
                        }
                    }


                    // The input entry itself is overwritten for every match, and a new Datei built
                    // from it is added. After the loop, the entry holds the source and target of
                    // the last match.
                    foreach (ComparablePath d in pfade) {
                        ComparablePath dName = d?.GetFileName();

                        if (!ComparablePath.IsNullOrEmpty(dName)){
                            if (datei.ErhalteUnterverzeichnisse) {
                                // Keeps the part of the source path between the base directory and
                                // the file name, so the subfolder layout below the base directory
                                // is repeated under the target directory.
                                ComparablePath unterverzeichnis = d?.Remove(basisVerzeichnis?.NormalizedPath)?.Remove(dName?.NormalizedPath);
                                datei.ZielPfad = zielVerzeichnis?.Combine(unterverzeichnis, dName);
                            } else {
                                datei.ZielPfad = zielVerzeichnis?.Combine(dName);
                            }


                            datei.QuellPfad = d;
                            dateiList.Add(new Datei(datei));
                        }
                    }
                }
                // normale Filepfad Angabe in der XML
                else {
                    // Plain entries must exist when the list is built; wildcard entries are never
                    // checked file by file.
                    if (!FileSystem.Exists(datei.QuellPfad)) {
                        throw new FileLoadException($"Die Datei {datei.QuellPfad} konnte nicht gefunden.") { Data = { { "FehlerCode", FehlerCodes.DateiNichtGefunden } } };
                    }

                    // ist kein Zielname angegeben, wird der Name der Quelldatei verwendet
                    datei.ZielPfad = zielVerzeichnis?.Combine(!string.IsNullOrEmpty(datei.Name) ? datei.Name : dateiName?.NormalizedPath);
                    // Unlike wildcard matches, the entry object itself is added, with only
                    // ZielPfad changed.
                    dateiList.Add(datei);
                }
            }

            // Merging runs on the fully expanded list, so the order of entries decides which
            // entry's settings survive through First(). Modes other than these two return the list
            // unchanged.
            switch (mode) {
                case FileMergeMode.SameFileName:
                    // Keeps one file per target path whose group is at least as large as the
                    // number of input entries, not the number of expanded files. For example, with
                    // three folder entries a target path found in all three is kept once, and one
                    // found in only two is dropped. Duplicates within one entry also count.
                    dateiList = dateiList.GroupBy(x => x.ZielPfad)
                        .Where(x => x.Count() >= dateien.Count)
                        .Select(x => x.First()).ToList();
                    break;
                case FileMergeMode.ExactSameFile:
                    // Only target paths that occur more than once are candidates; files occurring
                    // once are dropped.
                    List<IGrouping<ComparablePath, Datei>> dateiListe = dateiList.GroupBy(x => x.ZielPfad)
                        .Where(x => x.Count() > 1).ToList();

                    // dateiListe was already materialized by ToList, so clearing the source list
                    // does not affect the groups iterated next.
                    dateiList.Clear();

                    foreach (IGrouping<ComparablePath, Datei> g in dateiListe) {
                        // Each candidate source file is hashed again. The group is kept, as its
                        // first entry, only if all sources have the same hash, meaning identical
                        // content.
                        if (g.Select(x => FileDatabaseHelper.CreateMd5HashIdentifier(FileSystem, x.QuellPfad))
                            .ToList().Distinct().Count() == 1) {
                            dateiList.Add(g.First());
                        }
                    }
                    break;
            }

            return dateiList;
        }

        /// <summary>
        /// Fügt die Datei mit angegebenen Pfad in die aktuelle Datenbank ein
        /// </summary>
        private ArchiveInfo AddFileToDatabase(LiteDatabase packageDatabase, string localFileIdentifier, Datei datei) {
            Logger.Log($"Füge Datei hinzu: '{datei.QuellPfad}'", LogLevel.Debug);

            // Holds data for a single file: its executable entry, identifier, size and one
            // ProductFile. The caller merges it into the product's info.
            ArchiveInfo info = new ArchiveInfo();

            // Prüfen, ob eine exe im Package ist. Dann die mit in Ausführbare Dateien aufnehmen
            if (datei != null && datei.ZielPfad?.EndsWith(".exe") == true) {
                info.AusfuehrbareDateien.Add(datei.ZielPfad);
                Logger.Log($"Füge ausführbare Datei hinzu: '{datei.ZielPfad}'", LogLevel.Debug);
            }

            // If a file with the same identifier is already stored, that entry is reused, so
            // identical content is stored only once; Groesse is the stored length.
            LiteDatabaseFileInfo fileInfo = CopyInDatabase(packageDatabase, localFileIdentifier, datei.QuellPfad);
            info.DatabaseIdentifier = fileInfo.Id;
            info.Groesse = fileInfo.Length;

            Logger.Log($"Größe: '{info.Groesse}'", LogLevel.Debug);
            Logger.Log("DatabaseIdentifier: '" + info.DatabaseIdentifier + "'", LogLevel.Debug);
            Logger.Log("Bedingung: '" + datei.Bedingung + "'", LogLevel.Debug);
            Logger.Log($"Darf Übersprungen werden: '{!datei.MussInstalliertWerden}'", LogLevel.Debug);
            Logger.Log($"ZielPfad: '{datei.ZielPfad}'", LogLevel.Debug);
            Logger.Log("ZielDateiName: '" + datei.Name + "'", LogLevel.Debug);

            // DarfUebersprungenWerden is the inverse of MussInstalliertWerden. ZielDateiName comes
            // from datei.Name, which may be empty when the target name was taken from the source
            // file.
            info.Dateien.Add(new ProductFile {
                Bedingung = datei.Bedingung,
                DarfUebersprungenWerden = !datei.MussInstalliertWerden,
                Schreibschutz = datei.Schreibschutz,
                ZielPfad = datei.ZielPfad,
                FileIdentifier = info.DatabaseIdentifier,
                ZielDateiName = new ComparablePath(datei.Name)
            });

            // Counts every added entry, including files whose content was already stored; this
            // requires CompressFileStats to be assigned.
            CompressFileStats.FilesCount++;

            return info;
        }


        /// <summary>
        /// Dateien in die Payload Datenbank schreiben
        /// </summary>
        public bool AddPayloadToDatabase(FilePayload model, ComparablePath quellPfad) {

            using (var payloadDatabase = new EinbettbareLiteDatabase(PayloadFileDatabasePath?.NormalizedPath)) {
                var payloadCollection = payloadDatabase.GetCollection<FilePayload>();

                // A payload whose PayloadIdentifier already exists is left untouched and reported
                // as false.
                if (payloadCollection?.Exists((x) => x.PayloadIdentifier == model.PayloadIdentifier) == true) {
                    return false;
                }

                string localFileIdentifier = FileDatabaseHelper.CreateMd5HashIdentifier(FileSystem, quellPfad);
                // Reuses an already stored file with the same content hash, in which case fileInfo
                // describes that existing entry.
                LiteDatabaseFileInfo fileInfo = CopyInDatabase(payloadDatabase, localFileIdentifier, quellPfad);

                // IsCompressed markieren, wenn komprimierte Datei kleiner als ursprüngliche Datei ist.
                model.IsCompressed = quellPfad.GetFileInfo().Length > fileInfo.Length;
                model.FileIdentifier = fileInfo.Id;

                payloadCollection?.Insert(model);
                Logger.Log($"Größe: {fileInfo.Length}", LogLevel.Debug);

                // Unlike AddFileToDatabase, this also adds the source size and the stored size to
                // the totals.
                CompressFileStats.FilesCount++;
                CompressFileStats.UnCompressedSize += FileSystem.FileSize(FileSystem.GetFileInfo(quellPfad));
                CompressFileStats.CompressedSize += fileInfo.Length;

                return true;
            }
        }


        /// <summary>
        /// Kopiert die Datei in die aktuelle Datenbank an die angegebene relative Stelle ein
        /// und gibt dann Informationen wie die GUID und Größe zurück
        /// </summary>
        private LiteDatabaseFileInfo CopyInDatabase(LiteDatabase setupDatabase, string localFileIdentenifier,
                                                  ComparablePath quellPfad) {
            // An empty path logs the current stack trace and returns null instead of throwing.
            if (ComparablePath.IsNullOrEmpty(quellPfad)) {
                Logger.Log($"Ein Dateipfad ist nicht vorhanden. Stacktrace: {new StackTrace()}", LogLevel.Debug);
                return null;
            }

            // Looking up the identifier first avoids uploading the same content twice into one
            // database.
            LiteDatabaseFileInfo info = LiteDb.FindById(setupDatabase, localFileIdentenifier);
            if (info != null) {
                Logger.Log($"Datei ist bereits in Datenbank vorhanden", LogLevel.Debug);
                return info;
            }

            // The timer runs only around real uploads, so lookups that hit an existing entry add
            // no time; Elapsed sums all uploads.
            CompressFileStats.UploadStreamTimer.Start();
            info = LiteDb.UploadFile(setupDatabase, localFileIdentenifier, quellPfad?.NormalizedPath);
            CompressFileStats.UploadStreamTimer.Stop();

            return info;
        }



        /// <summary>
        /// Komprimiert die gerade geschriebene Datenbank und ersetzt sie durch die komprimierte Datei.
        /// </summary>
        public void CompressFile(ComparablePath packageDatabase) {
            // When compression is enabled, the compressed result is written to
            // Compression.TempFileName in the same directory as the database and then replaces the
            // original file.
            if (Compression.CompressData) {
                CompressFileStats.CompressionTimer.Start();
                Logger.Log($"Beginne Kompression von {packageDatabase}", LogLevel.Error);

                var file = Compression.Compress(packageDatabase);
                var komprArchiv = packageDatabase?.GetDirectoryName()?.Combine(Compression.TempFileName);
                var komprFile = komprArchiv?.GetFileInfo();

                // The ratio is old size divided by new size; for example, 100 MB compressed to 25
                // MB gives 4.
                double? compressionRatio = file.Length / (double?)komprFile?.Length;
                Logger.Log($"Alte Größe: {file.Length} - Neue Größe: {komprFile?.Length} -> Kompressionsrate: {compressionRatio}", LogLevel.Error);

                CompressFileStats.CompressedSize += komprFile?.Length ?? 0;
                CompressFileStats.UnCompressedSize += file.Length;

                // The original is deleted first, then the compressed file is copied over its path
                // with overwrite enabled.
                FileSystem.Delete(packageDatabase);
                FileSystem.Copy(komprArchiv, packageDatabase, true);

                CompressFileStats.CompressionTimer.Stop();
                Logger.Log($"Zeit für Komprimierung: {CompressFileStats.CompressionTimer.Elapsed.TotalSeconds} s", LogLevel.Error);
            } else {
                // Without compression the same length is added to both totals, so the stats show a
                // ratio of 1.
                FileInfo packageArchiv = packageDatabase?.GetFileInfo();

                CompressFileStats.CompressedSize += packageArchiv?.Length ?? 0;
                CompressFileStats.UnCompressedSize += packageArchiv?.Length ?? 0;

                Logger.Log($"Datei: {packageDatabase} -> Größe: {packageArchiv?.Length}", LogLevel.Error);
            }
            // Any earlier stats under this database path are deleted before inserting, so running
            // again replaces rather than adds an entry.
            using (var db = new LiteDatabase(BuilderDatabasePath?.NormalizedPath)) {
                var statsCollection = db.GetCollection<CompressFileStats>();
                statsCollection.Delete(packageDatabase?.NormalizedPath);

                CompressFileStats.CompressionString = Compression.CompressionParameter;
                statsCollection.Insert(packageDatabase?.NormalizedPath, CompressFileStats);
            }
        }


        public CompressFileStats CompressFileStats { get; set; }

        /// <summary>
        /// Prüft, ob das übergebene Package bereits erzeugt wurde
        /// </summary>
        public bool PackageBereitsVorhanden(ComparablePath dbPfad, PackageEinstellungen package) {
            // When the package database file is missing, stale builder entries for this type are
            // removed, so the package is rebuilt from scratch. If the builder database is missing
            // too, there is nothing to clean up.
            if (!FileSystem.Exists(dbPfad)) {
                if (!FileSystem.Exists(BuilderDatabasePath)) {
                    return false;
                }
                using (var db = new LiteDatabase(BuilderDatabasePath?.NormalizedPath)) {
                    var info = db.GetCollection<ArchiveInfo>();
                    info.Delete((package.Typ));

                    var stats = db.GetCollection<CompressFileStats>();
                    stats.Delete((package.Typ));
                }

                return false;
            }

            using (var db = new LiteDatabase(BuilderDatabasePath?.NormalizedPath)) {
                var stats = db.GetCollection<CompressFileStats>();
                var info = db.GetCollection<ArchiveInfo>();

                // No stored stats means the package has never been completed for this type.
                var fileStats = stats.FindById((package.Typ));
                if (fileStats == null) {
                    return false;
                }



                // A change in compression settings invalidates the stored package, and its entries
                // are removed so that the rebuild can insert them again.
                if (Compression.CompressionParameter != fileStats.CompressionString) {
                    Logger.Log("Dateidatenbank bereits vorhanden, allerdings in einer anderen als der gewünschten Komprimierung.", LogLevel.Debug);

                    info.Delete((package.Typ));
                    stats.Delete((package.Typ));

                    return false;
                }

                // The stored stats become the current ones before ArchiveInfo is checked, so they
                // are kept even when the method then returns false.
                CompressFileStats = fileStats;

                var packageInfo = info.FindById((package.Typ));
                if (packageInfo == null) {
                    return false;
                }
                package.ArchivInfo = packageInfo;

                return true;
            }
        }

        /// <summary>
        /// Laden der Statistik von der Datenbank in das lokale Objekt CompressFileStats
        /// </summary>
        public void LoadCompressFileStats(string packageDatabaseItem) {
            // Without a builder database, CompressFileStats keeps its current value.
            if (!FileSystem.Exists(BuilderDatabasePath)) {
                return;
            }

            using (var db = new LiteDatabase(BuilderDatabasePath?.NormalizedPath)) {
                var stats = db.GetCollection<CompressFileStats>();
                // A missing entry yields fresh, zeroed stats so later counting can start.
                CompressFileStats = stats.FindById((packageDatabaseItem)) ?? new CompressFileStats();
            }
        }

        /// <summary>
        /// Prüft, ob die übergebene Datenbank komprimiert ist
        /// </summary>
        public bool IsDatabaseCompressed(ComparablePath packageDatenbankPfad) {
            // With compression enabled, the database counts as uncompressed if LiteDB can open it
            // and list collections; any exception is read as compressed. With compression
            // disabled, true is returned without opening the file.
            if (Compression.CompressData) {
                try {
                    using (var setupDatenbank = new LiteDatabase(packageDatenbankPfad?.NormalizedPath)) {
                        setupDatenbank.GetCollectionNames();
                        return false;
                    }
                } catch (Exception) {
                    return true;
                }
            }

            return true;
        }



        /// <summary>
        /// Fügt die Uninstallerdatei in die Datenbank ein.
        /// </summary>
        public void AddUninstallerToDatabase(ComparablePath resultPfad) {
            Logger.Log($"Füge Uninstaller zur Setupdatenbank aus Pfad '{resultPfad}' hinzu", LogLevel.Error);
            using (var db = new LiteDatabase(BuilderDatabasePath?.NormalizedPath)) {
                // Deleting first under the fixed id "Uninstaller" makes repeated calls replace the
                // stored file.
                db.FileStorage.Delete("Uninstaller");
                db.FileStorage.Upload("Uninstaller", resultPfad?.NormalizedPath);
            }
        }

        /// <summary>
        /// Fügt die Uninstaller-Datei in die setup.info ein (Setupdatenbank)
        /// </summary>
        public void InsertUninstaller(ComparablePath setupInfosPfad) {
            Logger.Log("Füge Uninstaller zu Setup hinzu", LogLevel.Error);

            using (var setupDb = new EinbettbareLiteDatabase(setupInfosPfad?.NormalizedPath)) {
                // get file from a database
                using (var db = new LiteDatabase(BuilderDatabasePath?.NormalizedPath)) {
                    // Requires an earlier AddUninstallerToDatabase; otherwise a
                    // TaskCanceledException with DateiNichtGefunden is thrown.
                    LiteFileInfo<string> fileInfo = db.FileStorage.FindById("Uninstaller");

                    if (fileInfo != null) {
                        // Both databases stay open while the content is streamed from the builder
                        // database into the setup database, under the same id and file name.
                        setupDb.FileStorage.Upload("Uninstaller", fileInfo.Filename, fileInfo.OpenRead());
                        Logger.Log("Uninstaller zu Setup hinzugefügt", LogLevel.Debug);
                    } else {
                        throw ExceptionHelper.CreateTaskCanceledException("Uninstaller konnte nicht zu Setup hinzugefügt werden", FehlerCodes.DateiNichtGefunden);
                    }
                }
            }
        }

        /// <summary>
        /// Anzahl an packenden Dateien, Zeiten für BulkUpload usw.
        /// </summary>
        public void CreatePackageStatistics(Action<string> logAction) {
            // Reports only the file count and the total upload time from the current stats.
            logAction($"Dateien im Package: {CompressFileStats.FilesCount}");

            logAction($"Zeit für Stream-Upload: {CompressFileStats.UploadStreamTimer.Elapsed.TotalSeconds} s");
        }

        public List<FilePayload> GetPayloadsInDatabase() {

            using (var database = new LiteDatabase(PayloadFileDatabasePath?.NormalizedPath))
            {
                var payloadCollection = database.GetCollection<FilePayload>();
                // The query is turned into a list before the database is disposed, so callers get
                // data that no longer needs the connection.
                return payloadCollection.FindAll().ToList();
            }

        }

        public void RemovePayloadFromDatabase(FilePayload payload, Action<string> action) {
            using (var database = new EinbettbareLiteDatabase(PayloadFileDatabasePath?.NormalizedPath))
            {
                // Removes the stored content by FileIdentifier and every record carrying the same
                // PayloadIdentifier.
                database.FileStorage.Delete(payload.FileIdentifier);
                database.GetCollection<FilePayload>().DeleteMany((filePayload) => filePayload.PayloadIdentifier == payload.PayloadIdentifier);
            }
        }

        public bool FileToFileIdentifierExists(string fileIdentifier)
        {
            using (var database = new LiteDatabase(PayloadFileDatabasePath?.NormalizedPath))
            {
                // Checks file storage only, not the FilePayload records.
                return database.FileStorage.FindById(fileIdentifier) != null;
            }
        }
    }
}
