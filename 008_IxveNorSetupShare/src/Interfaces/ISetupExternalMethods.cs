using System;
using System.Diagnostics;
using System.Windows.Forms;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Side-effecting operations of the installer (UI, processes, pipes, reboot, file extraction)
    /// behind an interface so the setup flow can be tested.
    /// </summary>
    public interface ISetupExternalMethods : IExternalMethods
    {
        /// <summary>
        /// performt alle Schritte, die benötigt werden, bevor der "Fertig!"-Bildschirm erscheint.
        /// </summary>
        /// <returns>ob das Setup installiert werden kann</returns>
        bool SetupCouldBeInstalled(Windowsversion windowsversion);

        INamedPipes Pipes { get; set; }
        IBackgroundWorker BackgroundWorker { get; set; }
        IDownload Download { get; }

        IIniFile IniFile { get; set; }

        IRegistry Registry { get; set; }

        /// <summary>
        /// Total setup size in bytes, used for disk space and progress reporting.
        /// </summary>
        long Setupgroesse { get; set; }

        /// <summary>ob der übergebene Prozess beendet wurde</summary>
        /// <param name="process">Prozess auf den sich bezogen wird</param>
        /// <returns>
        /// <para>true = beendet</para>
        /// <para>false = nicht beendet</para>
        /// </returns>
        bool ProcessHasExited(Process process);

        /// <summary>
        /// gibt den Exit-Code des Prozesses zurück
        /// </summary>
        /// <param name="process">Prozess auf den sich bezogen wird</param>
        /// <returns>
        /// <para>Exit-Code</para>
        /// </returns>
        int ProcessExitCode(Process process);

        /// <summary>
        /// zeigt ein MessageBox an
        /// </summary>
        /// <param name="text">anzuzeigender Text</param>
        /// <param name="caption">Titel</param>
        /// <param name="buttons">anzuzeigender Buttons</param>
        /// <param name="icon">anzuzeigender Icon</param>
        /// <returns>gedrückter Button</returns>
        DialogResult ShowDialog(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

        /// <summary>
        /// prüft ob das Programm mit Adminstratorrechte ausgeführt wird
        /// </summary>
        /// <returns>
        /// <para>true = Admin</para>
        /// <para>false = kein Admin</para>
        /// </returns>
        bool HatAdministratorRechte();

        /// <summary>
        /// Text auf der Konsole ausgeben
        /// </summary>
        void ConsoleWriteLine(string text);

        /// <summary>
        /// The server name and the client name identify the two pipe directions.
        /// </summary>
        void CreatePipes(string serverPipe, string clientPipe);

        /// <summary>
        /// beendet das Programm
        /// </summary>
        void ExitEnvironment(int exitCode);

        /// <summary>
        /// wartet bis die angegebene Funktion true zurückgibt
        /// </summary>
        /// <param name="action"></param>
        void WaitUntil(Func<bool> action);

        /// <summary>
        /// prüft, ob ein Neustart des Rechners erforderlich ist
        /// </summary>
        /// <returns></returns>
        bool NeustartErforderlich();

        /// <summary>
        /// löst Neustart des Rechners aus
        /// </summary>
        /// <param name="text">anzuzeigender Text beim Ausführen vom Neustart</param>
        void FuehreNeustartAus(string text, Action nachEinleitungHerunterfahren);

        /// <summary>
        /// ermittelt die im JSON-hinterlegte Standard.xml-Version (als Text)
        /// </summary>
        string HoleStandardXmlVersion(ComparablePath pfad);

        /// <summary>
        /// File database holding the packages, backups and installation information.
        /// </summary>
        ISetupFileDatabase FileDatabase { get; set; }

        /// <summary>
        /// ermittelt den Pfad im AppData-Ordner
        /// </summary>
        /// <param name="installationspfad"></param>
        /// <returns></returns>
        ComparablePath GetAppDataPath(ComparablePath installationspfad);
        /// <summary>
        /// Unpacks the listed files below installationsPfad. istAbgebrochen is polled to stop
        /// early, and sendProgress reports each file. showBackupDialog is asked per path about
        /// backups, and ohneSicherung skips backups altogether. addCreatedFile records the created
        /// files so they can be removed on uninstall, and installationsAbbruch is invoked when the
        /// installation has to be aborted.
        /// </summary>
        void ExtractFiles(System.Collections.Generic.IEnumerable<EntpackeDateiModel> liste, ComparablePath installationsPfad, bool testMode, bool ohneSicherung, Func<bool> istAbgebrochen, Action<EntpackeDateiModel> sendProgress, Func<ComparablePath, bool> showBackupDialog, Action<string, ComparablePath> addCreatedFile, System.Action installationsAbbruch);
    }
}
