using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Schnittstellen-Implementation für IxveNor.DataHub.Share.Provider.FileSystemProvider.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Write-only. It is set either here or through SetzeTempDateipfad.
        /// </summary>
        ComparablePath TemporaererDateipfad { set; }

        void SetzeTempDateipfad(ComparablePath pfad);

        /// <summary>
        /// Wird aufgerufen, wenn für eine Datei geprüft werden soll, ob diese existiert.
        /// </summary>
        /// <param name="path">
        /// Der Pfad, für die sich geprüft werden soll, ob die Datei mit diesem Pfad existert.
        /// </param>
        /// <param name="logging">
        /// Die Aktion des Fehlers, der nur ausgeführt wird, falls es einen Fehler gibt.
        /// </param>
        bool Exists(ComparablePath path, Action<string, Exception> logging = null);

        /// <summary>
        /// Length and FileSize wrap basic IO calls so that callers can swap in another
        /// implementation.
        /// </summary>
        long Length(Stream stream);

        FileStream OpenRead(ComparablePath path);

        /// <summary>
        /// Löscht den angegebenen Pfad.
        /// </summary>
        /// <param name="pfad">
        /// Der Pfad, welcher gelöscht werden soll.
        /// </param>
        /// <param name="logging">
        /// Die Aktion des Fehlers, der nur ausgeführt wird, falls es einen Fehler gibt.
        /// </param>
        bool Delete(ComparablePath pfad, Action<string, Exception> logging = null, Func<bool> handleFileIfNotDeletableCallback = null);

        void Copy(ComparablePath pfad, ComparablePath ziel, bool ueberschreiben, Action<string, Exception> logging = null);

        /// <summary>
        /// Wird aufgerufen, wenn die Programmversion einer Datei ermittelt werden soll.
        /// </summary>
        /// <param name="pfad">
        /// Der Pfad, von dem die Programmversion der Datei gelesen werden soll.
        /// </param>
        string GetFileVersionInfoProductVersion(ComparablePath pfad);

        /// <summary>
        /// Wird aufgerufen, wenn für ein Verzeichnis geprüft werden soll, ob es existiert.
        /// </summary>
        /// <param name="pfad">
        /// Der Pfad des Verzeichnisses, für die sich geprüft werden soll, ob diese existert.
        /// </param>
        /// <param name="isFilePath">
        /// Bestimmt, ob es sich bei dem angegebenen Pfad lediglich um den Pfad handelt oder ein Pfad samt zusätzlichem Dateinamen.
        /// </param>
        bool DirectoryExists(ComparablePath pfad, bool isFilePath = false);

        /// <summary>
        /// Löscht den angegebenen Pfad rekursiv.
        /// </summary>
        /// <param name="pfad">
        /// Der Pfad, welcher gelöscht werden soll.
        /// </param>
        /// <param name="logging">
        /// Die Aktion des Fehlers, der nur ausgeführt wird, falls es einen Fehler gibt.
        /// </param>
        void DirectoryDelete(ComparablePath pfad, Action<string, Exception> logging = null);

        DirectoryInfo DirectoryCreate(ComparablePath pfad, bool isFilePath = false, Action<string, Exception> logging = null);

        ComparablePath DirectoryRoot(ComparablePath pfad);

        ComparablePath GetCurrentDirectory();

        void SetCurrentDirectory(ComparablePath pfad);

        ComparablePath CombinePathWithCurrentDirectory(ComparablePath pfad);

        ComparablePath[] DirectoryGetFiles(ComparablePath pfad, string pattern = "*.*", SearchOption option = SearchOption.TopDirectoryOnly, bool logExceptions = true);

        /// <summary>
        /// entpackenNichtMoeglichAction receives the TempFolderChangeResult that explains why
        /// extraction failed.
        /// </summary>
        ComparablePath ExtractFileFromStream(Stream stream, ComparablePath fileName, ISetupExternalMethods methoden, Func<string, string> uebersetzung, Action<Action<string>, Func<string, string>, TempFolderChangeResult> entpackenNichtMoeglichAction);

        FileInfo GetFileInfo(ComparablePath pfad);

        /// <summary>
        /// Gibt den Pfad zurück
        /// </summary>
        ComparablePath GetFolderPath(Environment.SpecialFolder folder);

        /// <summary>
        /// Gibt <see cref="System.IO.Path.GetTempPath()"/> zurück.
        /// </summary>
        ComparablePath TempPath();

        long FileSize(FileInfo fileInfo);

        long Size(ComparablePath pfad);

        FileVersionInfo FileVersionInfo(ComparablePath pfad);

        string ProductName(FileVersionInfo info);

        string LegalCopyright(FileVersionInfo info);

        string FileName(FileVersionInfo info);

        string FileVersion(FileVersionInfo info);

        string FileDescription(FileVersionInfo info);

        DateTime GetCreationTime(ComparablePath pfad);

        List<ComparablePath> GetDirectories(ComparablePath pfad, SearchOption option = SearchOption.TopDirectoryOnly);

        /// <summary>
        /// benoetigterSpeicherplatz is the space needed in bytes. Any result other than Erfolgreich
        /// means the path was not set.
        /// </summary>
        TempFolderChangeResult LegeNeuenTemppfadFest(Func<ComparablePath> neuerPfadFunc, Action<string> logging, Action<string, Exception> exceptionLogging, long benoetigterSpeicherplatz = 0);

        TempFolderChangeResult TesteTemppfadMitResult(Action<string> logging, Action<string, Exception> exceptionLogging, long benoetigterSpeicherplatz);

        /// <summary>
        /// The bool form of TesteTemppfadMitResult, without the reason for a failure.
        /// </summary>
        bool TesteTemppfad(Action<string> logging, Action<string, Exception> exceptionLogging, long benoetigterSpeicherplatz);

        bool Create(ComparablePath pfad, Action<string, Exception> logging);

        void WriteAllText(ComparablePath pfad, string text, Action<string, Exception> logging);

        void WriteAllLines(ComparablePath pfad, string[] inhalt, Action<string, Exception> logging);

        string ReadAllText(ComparablePath pfad, Action<string, Exception> logging);

        /// <summary>
        /// Null means the free space could not be determined, which matches
        /// VerfuegbarerSpeicherplatzKonnteNichtErmitteltWerden.
        /// </summary>
        long? GetAvailableSpaceOnDrive(ComparablePath pfad, Action<string> logging, Action<string, Exception> exceptionLogging);

        bool Move(ComparablePath from, ComparablePath to, Action<string, Exception> logging);

        void TryToDeleteTempFiles();

        ComparablePath[] EnumerateDirectories(ComparablePath pfad);

        IDictionary GetEnvironmentVariables();

        /// <summary>
        /// Ermittelt den Pfad von MSBuild.
        /// </summary>
        ComparablePath GetMsBuildPath(ComparablePath predefinedPath, Func<ComparablePath> findMsBuildPath);

        ComparablePath GetBaseDirectoryOfDirectories(List<ComparablePath> files, ComparablePath sourceFolder);

        /// <summary>
        /// Records files whose deletion was put off. TryDeleteSkippedFileDeletions later tries them
        /// again.
        /// </summary>
        void AddSkippedFileDeletions(ComparablePath file);

        bool SkippedFileDeletionsContains(ComparablePath filePath);

        void RemoveFileFromSkippedFileDeletions(ComparablePath filePath);

        void TryDeleteSkippedFileDeletions();
    }
}
