/*
 * Wraps System.IO calls for the setup, passing each path's NormalizedPath to the framework.
 * Instances hold two lists that they share between calls. One holds the files
 * ExtractFileFromStream wrote below the temp folder, which TryToDeleteTempFiles clears. The other
 * holds the files Delete could not remove, which TryDeleteSkippedFileDeletions retries; every
 * access to either list locks that list. The temp folder is set through SetzeTempDateipfad or
 * LegeNeuenTemppfadFest, the latter only after FileHelper.TesteOrder accepts it. Set it before
 * extracting, so the files land in it and are tracked.
 */
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
namespace IxveNor.Setup.Share.Models.External
{
    /// <summary>
    /// File system access of the setup. Methods that take a logging action report their errors
    /// there (or to the logger given here, which may be null) instead of throwing.
    /// </summary>
    public class FileMethods : IFileSystem
    {
        /// <summary>
        /// Full paths of extracted temp files, so they stay deletable even after the temp folder
        /// setting changes.
        /// </summary>
        private readonly List<ComparablePath> tempDateien = new List<ComparablePath>();

        /// <summary>
        /// Files whose deletion failed, kept free of duplicates by IsEqual comparison.
        /// </summary>
        private readonly List<ComparablePath> uebersprungeneDateien = new List<ComparablePath>();

        /// <summary>
        /// loescheTempDateien decides whether TryToDeleteTempFiles removes the files this
        /// instance extracted into the temp folder.
        /// </summary>
        public FileMethods(bool loescheTempDateien, ILogging logging)
        {
            LoescheTempDateien = loescheTempDateien;
            Logging = logging;
        }

        private bool LoescheTempDateien { get; }

        /// <summary>
        /// May be null, in which case Log and LogException drop their messages.
        /// </summary>
        private ILogging Logging { get; }

        /// <summary>
        /// Null or empty means TempPath falls back to the system temp folder.
        /// </summary>
        private ComparablePath TempOrdner { get; set; }

        /// <summary>
        /// Setting this directly skips the log line that SetzeTempDateipfad writes.
        /// </summary>
        public ComparablePath TemporaererDateipfad
        {
            set { TempOrdner = value; }
        }

        public void SetzeTempDateipfad(ComparablePath pfad)
        {
            Log("Setze temporären Pfad: " + pfad);
            TemporaererDateipfad = pfad;
        }

        /// <summary>
        /// The folder set by SetzeTempDateipfad, otherwise Path.GetTempPath().
        /// </summary>
        public ComparablePath TempPath()
        {
            // Changing the folder leaves files already recorded in tempDateien where they are.
            return ComparablePath.IsNullOrEmpty(TempOrdner) ? new ComparablePath(Path.GetTempPath()) : TempOrdner;
        }

        public bool Exists(ComparablePath path, Action<string, Exception> logging = null)
        {
            try
            {
                // A null or empty path gives false without touching the disk.
                return !ComparablePath.IsNullOrEmpty(path) && File.Exists(path.NormalizedPath);
            }
            catch (Exception e)
            {
                (logging ?? LogException)($"Fehler beim Prüfen der Datei {path}", e);
                return false;
            }
        }

        public long Length(Stream stream)
        {
            return stream.Length;
        }

        public FileStream OpenRead(ComparablePath path)
        {
            // Not wrapped in try, so open errors reach the caller.
            return File.OpenRead(path?.NormalizedPath);
        }

        /// <summary>
        /// A missing file counts as deleted. A file in use or write-protected is skipped and
        /// remembered for TryDeleteSkippedFileDeletions, unless the callback answers false.
        /// </summary>
        public bool Delete(ComparablePath pfad, Action<string, Exception> logging = null, Func<bool> handleFileIfNotDeletableCallback = null)
        {
            // Exists reports to the same logging action, and a missing or empty path returns true.
            if (!Exists(pfad, logging))
            {
                return true;
            }

            try
            {
                // A write-protected file is kept, as Windows does, on every platform.
                if ((File.GetAttributes(pfad.NormalizedPath) & FileAttributes.ReadOnly) != 0)
                {
                    // Thrown so that the catch below treats a write-protected file like a locked
                    // one: it is logged and maybe remembered.
                    throw new UnauthorizedAccessException($"Die Datei {pfad} ist schreibgeschützt.");
                }

                File.Delete(pfad.NormalizedPath);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                (logging ?? LogException)($"Die Datei {pfad} konnte nicht gelöscht werden", e);
                // With no callback the file is remembered. The retry loops pass a callback that
                // returns false, so a failed retry adds nothing to the list their RemoveAll is
                // walking.
                if (handleFileIfNotDeletableCallback?.Invoke() ?? true)
                {
                    AddSkippedFileDeletions(pfad);
                }

                // Only IO and access errors end up here; any other exception reaches the caller.
                return false;
            }
        }

        public void Copy(ComparablePath pfad, ComparablePath ziel, bool ueberschreiben, Action<string, Exception> logging = null)
        {
            try
            {
                // Without ueberschreiben an existing target makes File.Copy throw, which is
                // logged, and the caller gets no result.
                File.Copy(pfad?.NormalizedPath, ziel?.NormalizedPath, ueberschreiben);
            }
            catch (Exception e)
            {
                (logging ?? LogException)($"Die Datei {pfad} konnte nicht nach {ziel} kopiert werden", e);
            }
        }

        public bool Move(ComparablePath from, ComparablePath to, Action<string, Exception> logging)
        {
            try
            {
                // File.Move throws when the target already exists, so this returns false in that
                // case.
                File.Move(from?.NormalizedPath, to?.NormalizedPath);
                return true;
            }
            catch (Exception e)
            {
                (logging ?? LogException)($"Die Datei {from} konnte nicht nach {to} verschoben werden", e);
                return false;
            }
        }

        public bool Create(ComparablePath pfad, Action<string, Exception> logging)
        {
            try
            {
                // File.Create truncates an existing file and returns an open stream, which is
                // disposed at once so the file isn't held open.
                File.Create(pfad?.NormalizedPath).Dispose();
                return true;
            }
            catch (Exception e)
            {
                (logging ?? LogException)($"Die Datei {pfad} konnte nicht erstellt werden", e);
                return false;
            }
        }

        public void WriteAllText(ComparablePath pfad, string text, Action<string, Exception> logging)
        {
            try
            {
                // Replaces the whole content of the file.
                File.WriteAllText(pfad?.NormalizedPath, text);
            }
            catch (Exception e)
            {
                (logging ?? LogException)($"In die Datei {pfad} konnte nicht geschrieben werden", e);
            }
        }

        public void WriteAllLines(ComparablePath pfad, string[] inhalt, Action<string, Exception> logging)
        {
            try
            {
                File.WriteAllLines(pfad?.NormalizedPath, inhalt);
            }
            catch (Exception e)
            {
                (logging ?? LogException)($"In die Datei {pfad} konnte nicht geschrieben werden", e);
            }
        }

        /// <summary>
        /// Null when the file cannot be read.
        /// </summary>
        public string ReadAllText(ComparablePath pfad, Action<string, Exception> logging)
        {
            try
            {
                // Null marks failure, unlike an empty file, which gives "".
                return File.ReadAllText(pfad?.NormalizedPath);
            }
            catch (Exception e)
            {
                (logging ?? LogException)($"Die Datei {pfad} konnte nicht gelesen werden", e);
                return null;
            }
        }

        public string GetFileVersionInfoProductVersion(ComparablePath pfad)
        {
            // Errors such as a missing file are not caught here.
            return FileVersionInfo(pfad).ProductVersion;
        }

        /// <summary>
        /// With isFilePath the folder of the file is meant.
        /// </summary>
        public bool DirectoryExists(ComparablePath pfad, bool isFilePath = false)
        {
            // With isFilePath, "C:\a\b.txt" checks the folder "C:\a".
            var ordner = Ordner(pfad, isFilePath);
            return !string.IsNullOrEmpty(ordner) && Directory.Exists(ordner);
        }

        public void DirectoryDelete(ComparablePath pfad, Action<string, Exception> logging = null)
        {
            try
            {
                if (DirectoryExists(pfad))
                {
                    // The recursive flag removes the contents too; without it a folder that isn't
                    // empty would throw.
                    Directory.Delete(pfad.NormalizedPath, true);
                }
            }
            catch (Exception e)
            {
                (logging ?? LogException)($"Das Verzeichnis {pfad} konnte nicht gelöscht werden", e);
            }
        }

        /// <summary>
        /// Null when the folder cannot be created.
        /// </summary>
        public DirectoryInfo DirectoryCreate(ComparablePath pfad, bool isFilePath = false, Action<string, Exception> logging = null)
        {
            try
            {
                // CreateDirectory also creates missing parent folders and returns an existing
                // folder without error.
                return Directory.CreateDirectory(Ordner(pfad, isFilePath));
            }
            catch (Exception e)
            {
                (logging ?? LogException)($"Das Verzeichnis {pfad} konnte nicht angelegt werden", e);
                return null;
            }
        }

        public ComparablePath DirectoryRoot(ComparablePath pfad)
        {
            // "C:\a\b" gives "C:\"; a null or empty path gives null instead of throwing.
            return ComparablePath.IsNullOrEmpty(pfad) ? null : new ComparablePath(Directory.GetDirectoryRoot(pfad.NormalizedPath));
        }

        public ComparablePath GetCurrentDirectory()
        {
            return new ComparablePath(Directory.GetCurrentDirectory());
        }

        public void SetCurrentDirectory(ComparablePath pfad)
        {
            Directory.SetCurrentDirectory(pfad?.NormalizedPath);
        }

        public ComparablePath CombinePathWithCurrentDirectory(ComparablePath pfad)
        {
            return GetCurrentDirectory().Combine(pfad);
        }

        /// <summary>
        /// A folder that is missing or cannot be read gives no files.
        /// </summary>
        public ComparablePath[] DirectoryGetFiles(ComparablePath pfad, string pattern = "*.*", SearchOption option = SearchOption.TopDirectoryOnly, bool logExceptions = true)
        {
            try
            {
                // Each result is created with the file flag, as in GetDirectories.
                return Directory.GetFiles(pfad?.NormalizedPath, pattern, option).Select(x => new ComparablePath(x, true)).ToArray();
            }
            catch (Exception e)
            {
                if (logExceptions)
                {
                    LogException($"Die Dateien im Verzeichnis {pfad} konnten nicht ermittelt werden", e);
                }

                // An empty array rather than null, so callers can enumerate the result without a
                // check.
                return new ComparablePath[0];
            }
        }

        /// <summary>
        /// A bare file name is written into the temp folder, a full path as it is. When the target
        /// folder fails FileHelper's checks, entpackenNichtMoeglichAction gets the reason and null
        /// is returned.
        /// </summary>
        public ComparablePath ExtractFileFromStream(Stream stream, ComparablePath fileName, ISetupExternalMethods methoden, Func<string, string> uebersetzung, Action<Action<string>, Func<string, string>, TempFolderChangeResult> entpackenNichtMoeglichAction)
        {
            if (stream == null || ComparablePath.IsNullOrEmpty(fileName))
            {
                Log($"Keine Daten zum Entpacken von {fileName}");
                return null;
            }

            var temp = TempPath();
            // "setup.exe" becomes the temp folder plus "setup.exe", while "D:\x\setup.exe" is kept
            // as it is.
            var ziel = Path.IsPathRooted(fileName.NormalizedPath) ? fileName : temp.Combine(fileName);
            Log($"Entpacke {fileName} nach {ziel}");
            // Only the bytes still to be read count: Length 1000 at Position 200 needs 800. A
            // stream that can't seek asks for 0.
            var groesse = stream.CanSeek ? stream.Length - stream.Position : 0;
            // The check runs on the target's own folder, which for a rooted fileName may lie
            // outside the temp folder.
            var ergebnis = FileHelper.TesteOrder(this, new ComparablePath(Path.GetDirectoryName(ziel.NormalizedPath)), Log, LogException, groesse);
            if (ergebnis == TempFolderChangeResult.Erfolgreich)
            {
                try
                {
                    // FileMode.Create overwrites a file that is already there.
                    using (var datei = new FileStream(ziel.NormalizedPath, FileMode.Create, FileAccess.Write))
                    {
                        stream.CopyTo(datei);
                    }

                    // Only files below the temp folder are tracked, so files extracted to other
                    // rooted paths are never removed by TryToDeleteTempFiles.
                    if (ziel.StartsWith(temp))
                    {
                        // Locks the same list that TryToDeleteTempFiles locks.
                        lock (tempDateien)
                        {
                            tempDateien.Add(ziel);
                        }
                    }

                    return ziel;
                }
                catch (Exception e)
                {
                    LogException($"Die Datei {ziel} konnte nicht entpackt werden", e);
                    // A write failure is reported through the callback below as this result.
                    ergebnis = TempFolderChangeResult.DateiSchreibenNichtMoeglich;
                }
            }

            // Reached when TesteOrder rejected the folder or when writing failed; the callback
            // gets the logger, the translator and the reason.
            entpackenNichtMoeglichAction?.Invoke(Log, uebersetzung, ergebnis);
            return null;
        }

        public FileInfo GetFileInfo(ComparablePath pfad)
        {
            return new FileInfo(pfad?.NormalizedPath);
        }

        public ComparablePath GetFolderPath(Environment.SpecialFolder folder)
        {
            return new ComparablePath(Environment.GetFolderPath(folder));
        }

        public long FileSize(FileInfo fileInfo)
        {
            return fileInfo.Length;
        }

        public long Size(ComparablePath pfad)
        {
            // FileInfo.Length throws for a missing file, and nothing here catches it.
            return GetFileInfo(pfad).Length;
        }

        public FileVersionInfo FileVersionInfo(ComparablePath pfad)
        {
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(pfad?.NormalizedPath);
        }

        public string ProductName(FileVersionInfo info)
        {
            return info.ProductName;
        }

        public string LegalCopyright(FileVersionInfo info)
        {
            return info.LegalCopyright;
        }

        public string FileName(FileVersionInfo info)
        {
            return info.FileName;
        }

        public string FileVersion(FileVersionInfo info)
        {
            return info.FileVersion;
        }

        public string FileDescription(FileVersionInfo info)
        {
            return info.FileDescription;
        }

        public DateTime GetCreationTime(ComparablePath pfad)
        {
            return File.GetCreationTime(pfad?.NormalizedPath);
        }

        /// <summary>
        /// The folders are marked as files so that GetFileName gives their own name.
        /// </summary>
        public List<ComparablePath> GetDirectories(ComparablePath pfad, SearchOption option = SearchOption.TopDirectoryOnly)
        {
            // With AllDirectories every nested folder is listed, not only the direct children.
            return Directory.GetDirectories(pfad?.NormalizedPath, "*", option).Select(x => new ComparablePath(x, true)).ToList();
        }

        public ComparablePath[] EnumerateDirectories(ComparablePath pfad)
        {
            // ToArray runs the lazy enumeration now, so access errors surface in this call.
            return Directory.EnumerateDirectories(pfad?.NormalizedPath).Select(x => new ComparablePath(x, true)).ToArray();
        }

        /// <summary>
        /// The new folder is tested with FileHelper.TesteOrder and becomes the temp folder only
        /// when it passes.
        /// </summary>
        public TempFolderChangeResult LegeNeuenTemppfadFest(Func<ComparablePath> neuerPfadFunc, Action<string> logging, Action<string, Exception> exceptionLogging, long benoetigterSpeicherplatz = 0)
        {
            var neuerPfad = neuerPfadFunc?.Invoke();
            // On failure the previous temp folder stays set, and the result tells the caller why.
            var ergebnis = FileHelper.TesteOrder(this, neuerPfad, logging, exceptionLogging, benoetigterSpeicherplatz);
            if (ergebnis == TempFolderChangeResult.Erfolgreich)
            {
                SetzeTempDateipfad(neuerPfad);
            }

            return ergebnis;
        }

        public TempFolderChangeResult TesteTemppfadMitResult(Action<string> logging, Action<string, Exception> exceptionLogging, long benoetigterSpeicherplatz)
        {
            // Tests the folder TempPath currently gives, including the system fallback.
            return FileHelper.TesteOrder(this, TempPath(), logging, exceptionLogging, benoetigterSpeicherplatz);
        }

        public bool TesteTemppfad(Action<string> logging, Action<string, Exception> exceptionLogging, long benoetigterSpeicherplatz)
        {
            return TesteTemppfadMitResult(logging, exceptionLogging, benoetigterSpeicherplatz) == TempFolderChangeResult.Erfolgreich;
        }

        /// <summary>
        /// Free space of the drive that holds pfad.
        /// </summary>
        public long? GetAvailableSpaceOnDrive(ComparablePath pfad, Action<string> logging, Action<string, Exception> exceptionLogging)
        {
            try
            {
                // GetPathRoot turns "C:\a\b" into "C:\" for DriveInfo. Null on failure lets
                // callers tell "unknown" apart from 0 bytes free.
                var laufwerk = new DriveInfo(Path.GetPathRoot(pfad?.NormalizedPath));
                logging?.Invoke($"Laufwerk {laufwerk.Name}: {laufwerk.AvailableFreeSpace} Bytes frei");
                return laufwerk.AvailableFreeSpace;
            }
            catch (Exception e)
            {
                exceptionLogging?.Invoke($"Der freie Speicherplatz für {pfad} konnte nicht ermittelt werden", e);
                return null;
            }
        }

        /// <summary>
        /// Removes the files extracted into the temp folder, unless the instance was made to keep
        /// them.
        /// </summary>
        public void TryToDeleteTempFiles()
        {
            // The list is kept, so nothing about the extracted files is lost.
            if (!LoescheTempDateien)
            {
                Log("Temporäre Dateien werden nicht entfernt.");
                return;
            }

            lock (tempDateien)
            {
                // Delete returns true for deleted or already missing files, so those leave the
                // list, while files that still fail stay on it.
                tempDateien.RemoveAll(x => Delete(x, null, () => false));
            }
        }

        public IDictionary GetEnvironmentVariables()
        {
            return Environment.GetEnvironmentVariables();
        }

        /// <summary>
        /// The given path when the file exists there, otherwise whatever findMsBuildPath finds.
        /// </summary>
        public ComparablePath GetMsBuildPath(ComparablePath predefinedPath, Func<ComparablePath> findMsBuildPath)
        {
            // A null or empty predefined path makes Exists false, which leads to the search.
            return Exists(predefinedPath) ? predefinedPath : findMsBuildPath?.Invoke();
        }

        /// <summary>
        /// The folder the files were collected from, up to its first wildcard part: "C:\src\**"
        /// gives "C:\src\", so the files keep their subfolders below it.
        /// </summary>
        public ComparablePath GetBaseDirectoryOfDirectories(List<ComparablePath> files, ComparablePath sourceFolder)
        {
            // For "C:\src\**" the first '*' is at index 7, giving "C:\src\"; with no '*' the
            // folder is returned unchanged.
            var wildcard = sourceFolder?.NormalizedPath.IndexOf('*') ?? -1;
            return wildcard < 0 ? sourceFolder : new ComparablePath(sourceFolder.NormalizedPath.Substring(0, wildcard));
        }

        public void AddSkippedFileDeletions(ComparablePath file)
        {
            lock (uebersprungeneDateien)
            {
                // Compares with IsEqual, so the same path written two ways is stored only once.
                if (!uebersprungeneDateien.Any(x => x.IsEqual(file)))
                {
                    uebersprungeneDateien.Add(file);
                }
            }
        }

        public bool SkippedFileDeletionsContains(ComparablePath filePath)
        {
            lock (uebersprungeneDateien)
            {
                return uebersprungeneDateien.Any(x => x.IsEqual(filePath));
            }
        }

        public void RemoveFileFromSkippedFileDeletions(ComparablePath filePath)
        {
            lock (uebersprungeneDateien)
            {
                // RemoveAll drops every entry equal to the path, not just the first.
                uebersprungeneDateien.RemoveAll(x => x.IsEqual(filePath));
            }
        }

        /// <summary>
        /// Files that still cannot be deleted stay on the list.
        /// </summary>
        public void TryDeleteSkippedFileDeletions()
        {
            lock (uebersprungeneDateien)
            {
                // The lock is held while deleting, so AddSkippedFileDeletions from another thread
                // waits until the retry is done.
                uebersprungeneDateien.RemoveAll(x => Delete(x, null, () => false));
            }
        }

        private static string Ordner(ComparablePath pfad, bool isFilePath)
        {
            // "C:\a\b.txt" with isFilePath gives "C:\a"; a null path gives null, which
            // DirectoryExists treats as missing.
            return isFilePath ? Path.GetDirectoryName(pfad?.NormalizedPath) : pfad?.NormalizedPath;
        }

        private void Log(string text)
        {
            Logging?.Log(text);
        }

        private void LogException(string text, Exception exception)
        {
            Logging?.Exception(text, exception);
        }
    }
}
