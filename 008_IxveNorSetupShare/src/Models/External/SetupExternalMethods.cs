using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Helper.Betriebssystem;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.Setup;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
namespace IxveNor.Setup.Share.Models.External
{
    /// <summary>
    /// The providers of the setup engine and the setup UI, composed in one place. Silent runs show
    /// no dialogs; deleteTempFiles goes to the file system, which removes the temp folder with it.
    /// </summary>
    public class SetupExternalMethods : ISetupExternalMethods
    {
        public SetupExternalMethods(bool silent, bool deleteTempFiles)
        {
            Silent = silent;
            Logging = new LoggingMethods();
            FileSystem = new FileMethods(deleteTempFiles, Logging);
            // The path lookups of FileSearcher check existence through this file system.
            FileSearcher.FileSystem = FileSystem;
            Registry = new RegistryMethods();
            IniFile = new IniFileMethods();
            Assembly = new AssemblyMethods();
            BackgroundWorker = new BackgroundWorkerMethods();
            Download = new DownloadMethods(Logging);
            Json = new Serializing.Json();
            Xml = new XmlMethods();
            Zip = new ZipMethods();
            System = new SystemMethods();
            FileDatabase = new SetupFileDatabase(this, Logging);
        }

        private bool Silent { get; }

        public IFileSystem FileSystem { get; set; }
        public IXml Xml { get; set; }
        public IAssembly Assembly { get; set; }
        public IZip Zip { get; set; }
        public IJson Json { get; set; }
        public ILogging Logging { get; set; }
        public ISystem System { get; set; }
        public INamedPipes Pipes { get; set; }
        public IBackgroundWorker BackgroundWorker { get; set; }
        public IDownload Download { get; }
        public IIniFile IniFile { get; set; }
        public IRegistry Registry { get; set; }
        public long Setupgroesse { get; set; }
        public ISetupFileDatabase FileDatabase { get; set; }

        public void CreatePipes(string serverPipe, string clientPipe)
        {
            Pipes = new NamedPipeMethods(serverPipe, clientPipe);
        }

        public Process StartProcess(ProcessStartInfo info)
        {
            return Process.Start(info);
        }

        public int ProcessWaitForExit(Process process)
        {
            if (process == null || process.HasExited) return 0;
            try
            {
                process.WaitForExit();
                return int.MinValue;
            }
            catch (Exception)
            {
                return int.MinValue + 1;
            }
        }

        public bool ProcessHasExited(Process process)
        {
            return process.HasExited;
        }

        public int ProcessExitCode(Process process)
        {
            return process.ExitCode;
        }

        /// <summary>
        /// Output and error lines go to logging as they come; a process that cannot be started
        /// gives -1.
        /// </summary>
        public int StarteUndLoggeProzess(ProcessStartInfo info, Action<string, Exception> logging)
        {
            try
            {
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                using (var process = new Process { StartInfo = info })
                {
                    process.OutputDataReceived += (sender, e) => { if (e.Data != null) logging?.Invoke(e.Data, null); };
                    process.ErrorDataReceived += (sender, e) => { if (e.Data != null) logging?.Invoke(e.Data, null); };
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception e)
            {
                logging?.Invoke($"Prozess '{info?.FileName}' konnte nicht gestartet werden", e);
                return -1;
            }
        }

        /// <summary>
        /// In a silent run nothing is shown and the answer is OK.
        /// </summary>
        public DialogResult ShowDialog(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Logging.Log($"Meldung '{caption}': {text}");
            return Silent ? DialogResult.OK : MessageBox.Show(text, caption, buttons, icon);
        }

        public bool HatAdministratorRechte()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public void ConsoleWriteLine(string text)
        {
            Console.WriteLine(text);
        }

        public void ExitEnvironment(int exitCode)
        {
            Logging.Flush();
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// On a UI thread the messages keep being pumped, so replies posted to it can arrive.
        /// </summary>
        public void WaitUntil(Func<bool> action)
        {
            while (!action())
            {
                if (SynchronizationContext.Current != null) Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public bool NeustartErforderlich()
        {
            return NeustartHelper.SystemNeustartErforderlich;
        }

        public void FuehreNeustartAus(string text, Action nachEinleitungHerunterfahren)
        {
            NeustartHelper.FuehreNeustartAus(text, nachEinleitungHerunterfahren, Silent);
        }

        /// <summary>
        /// The "version" attribute of the root element; null when the file cannot be read.
        /// </summary>
        public string HoleStandardXmlVersion(ComparablePath pfad)
        {
            try
            {
                return Xml.LoadXDocument(pfad).Root?.Attribute("version")?.Value;
            }
            catch (Exception e)
            {
                Logging.Exception($"Version der Standard.xml '{pfad}' konnte nicht ermittelt werden", e);
                return null;
            }
        }

        /// <summary>
        /// The data folder of an installation: its folder name below the common application data.
        /// </summary>
        public ComparablePath GetAppDataPath(ComparablePath installationspfad)
        {
            return FileSystem.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)?.Combine(installationspfad?.GetFileName());
        }

        /// <summary>
        /// The running Windows version must meet the minimum and match none of the exceptions.
        /// </summary>
        public bool SetupCouldBeInstalled(Windowsversion windowsversion)
        {
            if (windowsversion == null) return true;
            var version = System.GetOperatingSystem().Version;
            Logging.Log($"Betriebssystemversion: {version}");
            return Erfuellt(version, windowsversion.Mindestversion) &&
                   !(windowsversion.Versionsausnahmen ?? new List<Versionspruefung>()).Any(x => Erfuellt(version, x));
        }

        /// <summary>
        /// Parts are compared in order; a part that equals the wanted one hands over to the next
        /// set part, so 10.0 is greater than or equal to 6.1. Parts of -1 are not checked.
        /// </summary>
        private static bool Erfuellt(Version version, Versionspruefung pruefung)
        {
            if (pruefung == null) return true;
            var teile = new[]
            {
                Tuple.Create(version.Major, pruefung.Major, pruefung.MajorCompareOperator),
                Tuple.Create(version.Minor, pruefung.Minor, pruefung.MinorCompareOperator),
                Tuple.Create(version.Build, pruefung.Build, pruefung.BuildCompareOperator)
            }.Where(x => x.Item2 >= 0).ToList();

            foreach (var teil in teile)
            {
                if (teil.Item1 == teil.Item2)
                {
                    if (teil != teile.Last()) continue;
                    return teil.Item3 == CompareOperator.Equal || teil.Item3 == CompareOperator.LessThanOrEqual || teil.Item3 == CompareOperator.GreaterThanOrEqual;
                }
                switch (teil.Item3)
                {
                    case CompareOperator.LessThan:
                    case CompareOperator.LessThanOrEqual:
                        return teil.Item1 < teil.Item2;
                    case CompareOperator.GreaterThan:
                    case CompareOperator.GreaterThanOrEqual:
                        return teil.Item1 > teil.Item2;
                    default:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the files out of the package database the engine extracted to temp.db in the temp
        /// folder. Before a file is replaced it is backed up (unless ohneSicherung) and a read-only
        /// flag is cleared; Schreibschutz sets it on the new file. A file that cannot be written
        /// and may not be skipped brings up showBackupDialog (the blocked-file dialog): true means
        /// cancelled, which aborts the installation, otherwise it is tried again. In test mode
        /// nothing is written, only progress is reported.
        /// </summary>
        public void ExtractFiles(IEnumerable<EntpackeDateiModel> liste, ComparablePath installationsPfad, bool testMode, bool ohneSicherung, Func<bool> istAbgebrochen, Action<EntpackeDateiModel> sendProgress, Func<ComparablePath, bool> showBackupDialog, Action<string, ComparablePath> addCreatedFile, Action installationsAbbruch)
        {
            var packageDatenbank = FileSystem.TempPath()?.Combine("temp.db");
            Logging.Log($"Entpacke Dateien aus '{packageDatenbank}'");
            try
            {
                using (var db = new LiteDatabase(packageDatenbank?.NormalizedPath))
                {
                    var dateienInDb = db.FileStorage.FindAll().ToList();
                    foreach (var datei in liste)
                    {
                        if (istAbgebrochen())
                        {
                            Logging.Log("Entpacken abgebrochen");
                            return;
                        }

                        var zielPfad = datei.Zielpfad?.Combine(datei.ZielDateiname);
                        datei.DateiEntpacktNach = zielPfad;
                        datei.Fortschritt = 1;
                        Logging.Log($"Entpacke '{datei.DateiInformation.FileIdentifier}' nach '{zielPfad}'");
                        if (!testMode && !EntpackeDatei(dateienInDb, datei, zielPfad, installationsPfad, ohneSicherung, showBackupDialog))
                        {
                            sendProgress(datei);
                            if (datei.DateiInformation.DarfUebersprungenWerden)
                            {
                                Logging.Log($"Datei '{zielPfad}' wird übersprungen");
                                continue;
                            }
                            installationsAbbruch();
                            return;
                        }

                        if (!testMode) addCreatedFile(datei.PackageId, zielPfad);
                        sendProgress(datei);
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Exception("Fehler beim Entpacken der Dateien", e);
                installationsAbbruch();
            }
        }

        private bool EntpackeDatei(List<LiteFileInfo<string>> dateienInDb, EntpackeDateiModel datei, ComparablePath zielPfad, ComparablePath installationsPfad, bool ohneSicherung, Func<ComparablePath, bool> showBackupDialog)
        {
            if (dateienInDb.All(x => x.Id != datei.DateiInformation.FileIdentifier))
            {
                datei.Error = "Datei nicht in der Dateidatenbank gefunden";
                return false;
            }

            if (!ohneSicherung)
            {
                FileDatabase.BackupFile(installationsPfad, zielPfad, SetupFileDatabase.BackupFileType.File, Logging.Log);
            }

            var extractModel = new ExtractFile
            {
                FileIdentifier = datei.DateiInformation.FileIdentifier,
                ZielPfad = datei.Zielpfad,
                ZielDateiname = datei.ZielDateiname,
                TempPfad = FileSystem.TempPath()
            };
            while (true)
            {
                var bestehendeDatei = FileSystem.GetFileInfo(zielPfad);
                if (bestehendeDatei?.Exists == true && bestehendeDatei.IsReadOnly)
                {
                    bestehendeDatei.IsReadOnly = false;
                }

                if (FileDatabase.ExtractFile(dateienInDb, extractModel, Logging))
                {
                    break;
                }

                datei.Error = $"Datei '{zielPfad}' konnte nicht geschrieben werden";
                if (datei.DateiInformation.DarfUebersprungenWerden || showBackupDialog(zielPfad))
                {
                    return false;
                }
                datei.Error = null;
            }

            if (datei.DateiInformation.Schreibschutz)
            {
                FileSystem.GetFileInfo(zielPfad).IsReadOnly = true;
            }
            return true;
        }
    }
}
