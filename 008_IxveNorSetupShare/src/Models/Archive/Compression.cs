/*
 * Packs one file into a 7z archive and unpacks one again by running a 7zr.exe that is written out
 * from an embedded resource on first use. Builder code creates the object with compression
 * settings and calls Compress, which stores the file in the archive under the entry name temp.db.
 * Setup code calls DecompressFile, which copies an incoming stream to TempFileName and extracts
 * temp.db into a target folder. Both paths call Extract7ZrExe first, and that call sets ExePath.
 * DeleteCompressionFiles later removes that exe and the temporary archive.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using IxveNor.Setup.Share.Enum.Builder;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Interfaces.Builder;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Enum.Archive;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class Compression : ICompression
    {
        /// <summary>
        /// Only Extract7ZrExe sets this, so it stays null until a compress or decompress call has
        /// run.
        /// </summary>
        public ComparablePath ExePath { get; private set; }
        public ComparablePath TempFileName { get; }
        private ComparablePath TempFolder { get; }
        IExternalMethods SetupMethoden { get; set; }
        /// <summary>
        /// False after the setup-side constructor. After the builder constructor it is true unless
        /// the method is Copy.
        /// </summary>
        public bool CompressData { get; }

        public Compression(ISetupExternalMethods methoden, ComparablePath tempFolder,
            ComparablePath tempfileName)
        {
            TempFolder    = tempFolder;
            TempFileName  = tempfileName;
            SetupMethoden = methoden;
        }

        /// <summary>
        /// Chains with a null collaborator and then replaces it, so the property ends up holding
        /// the builder object. -m0 takes the method's enum name and -mx the level's numeric value.
        /// With wordSize 64 the string ends in " -mfb=64"; without a word size the -mfb switch is
        /// left out.
        /// </summary>
        public Compression(IBuilderExternalMethods methoden,
            ComparablePath tempFolder, ComparablePath tempfileName,
            CompressionLevel level, CompressionMethod method, int? wordSize) : this((ISetupExternalMethods)null, tempFolder, tempfileName)
        {
            SetupMethoden    = methoden;
            CompressData = method != CompressionMethod.Copy;
            CompressionParameter
                             = $"-m0={method} -mx={(long)level}";
            if (wordSize.HasValue)
            {
                CompressionParameter
                    += $" -mfb={wordSize}";
            }
        }
        public string CompressionParameter { get; }

        ComparablePath Extract7ZrExe(ILogging logging = null)
        {
            // Without a temp folder the bare name is used, so the exe lands in the process's
            // current directory. An exe already at that path is reused and not rewritten.
            ExePath = ComparablePath.IsNullOrEmpty(TempFolder) ?new ComparablePath("7zr.exe") : TempFolder.Combine("7zr.exe");
            logging?.Log($"Zipper-Pfad: {ExePath}");
            if (SetupMethoden.FileSystem.Exists(ExePath))
            {
                logging?.Log("Zipper wurde bereits entpackt");
                return ExePath;
            }
            logging?.Log("Entpacke Zipper");
            // FileMode.Create creates or truncates the file before the resource is opened. When
            // the resource is absent, nothing is copied into it.
            using (var fileToSave = new FileStream(ExePath?.NormalizedPath, FileMode.Create, FileAccess.Write))
            {
                using (var r = Assembly.GetExecutingAssembly().GetManifestResourceStream("IxveNor.Setup.Share.ThirdParty.7zr.exe"))
                {
                    if (r == null)
                    {
                        logging?.Log("Zipper in Ressourcen nicht gefunden..");
                    }
                    r?.CopyTo(fileToSave);
                }
            }
            return ExePath;
        }

        void StartProcessAndWait(string fileName, string arguments, ILogging logging = null)
        {
            var startInfo = new ProcessStartInfo{
                Verb                  = "runas",
                CreateNoWindow        = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = false,
                FileName              = fileName,
                Arguments             = arguments,
                UseShellExecute       = false,
                WindowStyle           = ProcessWindowStyle.Hidden
            };
            logging?.Log("Starte versteckten Prozess mit Datei: '" + startInfo.FileName + "' und Argumenten '" + startInfo.Arguments);
            // The start is handed to the external method only when both it and a logger exist.
            // Compress passes no logger, so its runs always take the direct Process.Start branch
            // below and wait for exit.
            if (SetupMethoden != null && logging != null)
            {
                var exitCode = SetupMethoden.StarteUndLoggeProzess(startInfo, logging.Exception);
                logging.Log($"Process beendet mit ExitCode: {exitCode}");
                return;
            }
            var process = Process.Start(startInfo);
            process?.WaitForExit();
            logging?.Log($"Process beendet mit ExitCode: {process?.ExitCode}");
        }
        public FileInfo Compress(ComparablePath sourceFilePath)
        {
            var exe = Extract7ZrExe();
            // The 7-Zip "a" command adds to an existing archive, so the old temp archive is
            // removed first to get an archive that holds only this file.
            SetupMethoden.FileSystem.Delete(TempFileName);
            StartProcessAndWait(exe?.NormalizedPath, $"a \"{TempFileName}\" \"{sourceFilePath}\" {CompressionParameter}");
            // Renames the stored entry to temp.db, the fixed name that DecompressFile expects
            // after extraction.
            StartProcessAndWait(exe?.NormalizedPath, $"rn \"{TempFileName}\" \"{sourceFilePath?.GetFileName()}\" temp.db");

            return SetupMethoden.FileSystem.GetFileInfo(sourceFilePath);
        }
        public void DeleteCompressionFiles()
        {
            // Without external methods there is no file system to delete through. ExePath is null
            // here when nothing has been extracted yet.
            if (SetupMethoden == null)
            {
                return;
            }
            if (SetupMethoden.FileSystem.Exists(ExePath))
            {
                SetupMethoden.FileSystem.Delete(ExePath);
            }
            if (SetupMethoden.FileSystem.Exists(TempFileName))
            {
                SetupMethoden.FileSystem.Delete(TempFileName);
            }
        }
        
        /// <summary>
        /// logging is dereferenced directly below, so it must not be null.
        /// </summary>
        public FileInfo DecompressFile(ComparablePath targetDir, Stream compressedStream, ILogging logging)
        {
            
            var exe = Extract7ZrExe(logging);
            var targetDbFilePath = targetDir?.Combine("temp.db");
            logging.Log($"Extrahiere Datenbank nach: {targetDbFilePath}");
            // A leftover temp.db is removed so that the existence check after extraction reflects
            // this run only.
            if (targetDbFilePath?.Exists() == true)
            {
                File.Delete(targetDbFilePath?.NormalizedPath);
            }

            logging.Log($"Temp-Datei-Pfad: {TempFileName}");
            logging.Log($"Ziel-Datei-Pfad: {targetDbFilePath}");
            using (var fileToWrite = new FileStream(TempFileName?.NormalizedPath, FileMode.Create))
            {
                logging.Log("Entpacke Stream in Temp-Datei");
                compressedStream.CopyTo(fileToWrite);
                logging.Log("Entpacken beendet");
            }

            // "e" extracts without the folder structure and -aoa overwrites without prompting, so
            // the entry arrives as targetDir/temp.db.
            StartProcessAndWait(exe?.NormalizedPath, $"e \"{TempFileName}\" -o\"{targetDir}\" -aoa", logging);
            // If extraction produced no temp.db, the raw stream bytes are copied there instead.
            // Either way, the returned FileInfo points at targetDir/temp.db.
            if (!SetupMethoden.FileSystem.Exists(targetDbFilePath))
            {
                SetupMethoden.FileSystem.Copy(TempFileName, targetDbFilePath, true, logging.Exception);
            }
            logging.Log("Entferne Temp-Datei");
            if (SetupMethoden.FileSystem.Exists(TempFileName))
            {
                SetupMethoden.FileSystem.Delete(TempFileName);
            }
            logging.Log("Gebe Dateiinformationen zurück");

            return SetupMethoden.FileSystem.GetFileInfo(targetDbFilePath);
        }
    }
}
