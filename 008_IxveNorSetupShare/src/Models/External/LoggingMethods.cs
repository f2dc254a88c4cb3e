using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.Collections.Generic;
using System.IO;
namespace IxveNor.Setup.Share.Models.External
{
    /// <summary>
    /// Setup log file. It starts in the temp folder; lines are buffered and appended on Flush with
    /// shared access, so engine and UI can write into the same file. Logging never throws: lines
    /// that cannot be written stay in the buffer for the next Flush.
    /// </summary>
    public class LoggingMethods : ILogging
    {
        private readonly object sperre = new object();
        private readonly List<string> puffer = new List<string>();

        public LoggingMethods()
        {
            Ordner = new ComparablePath(Path.GetTempPath());
            Dateiname = new ComparablePath($"Setup_Protokoll_{DateTime.Now:yyyyMMddHHmmss}.txt");
        }

        private ComparablePath Ordner { get; set; }

        private ComparablePath Dateiname { get; set; }

        public ComparablePath LogFilePfad => Ordner?.Combine(Dateiname);

        public void Log(string text)
        {
            lock (sperre)
            {
                puffer.Add($"{DateTime.Now:dd.MM.yyyy HH:mm:ss.fff} {text}");
            }
            Flush();
        }

        /// <summary>
        /// An empty folder or file name keeps the current one; a new folder is created.
        /// </summary>
        public void SetzeLoggingOrdnerUndDateinamen(ComparablePath ordnerName, ComparablePath fileName = null)
        {
            lock (sperre)
            {
                if (!ComparablePath.IsNullOrEmpty(ordnerName))
                {
                    ErstelleOrdner(ordnerName);
                    Ordner = ordnerName;
                }
                if (!ComparablePath.IsNullOrEmpty(fileName))
                {
                    Dateiname = fileName;
                }
            }
        }

        /// <summary>
        /// The lines of the current file are appended to a file of the same name in the new folder
        /// (which the other process may already have started), then the old file is removed.
        /// </summary>
        public void VerschiebeLoggingDateiNachOrdner(ComparablePath ordner)
        {
            if (ComparablePath.IsNullOrEmpty(ordner)) return;
            lock (sperre)
            {
                var alterPfad = LogFilePfad;
                ErstelleOrdner(ordner);
                Ordner = ordner;
                try
                {
                    if (File.Exists(alterPfad?.NormalizedPath) && !alterPfad.IsEqual(LogFilePfad))
                    {
                        File.AppendAllText(LogFilePfad.NormalizedPath, File.ReadAllText(alterPfad.NormalizedPath));
                        File.Delete(alterPfad.NormalizedPath);
                    }
                }
                catch (Exception e)
                {
                    puffer.Add($"Protokoll '{alterPfad}' konnte nicht verschoben werden: {e.Message}");
                }
            }
            Flush();
        }

        public void Exception(string text, Exception exception)
        {
            Log(exception == null ? text : $"{text}: {exception.Message}");
        }

        public void ExceptionWithStackTrace(string text, Exception exception)
        {
            Log($"{text}: {exception}");
        }

        public void Flush()
        {
            lock (sperre)
            {
                if (puffer.Count == 0) return;
                try
                {
                    using (var stream = new FileStream(LogFilePfad.NormalizedPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    using (var writer = new StreamWriter(stream))
                    {
                        puffer.ForEach(writer.WriteLine);
                    }
                    puffer.Clear();
                }
                catch (Exception)
                {
                    // The lines stay buffered until the file can be written.
                }
            }
        }

        private static void ErstelleOrdner(ComparablePath ordner)
        {
            try
            {
                Directory.CreateDirectory(ordner.NormalizedPath);
            }
            catch (Exception)
            {
                // An unusable folder only keeps the lines in the buffer.
            }
        }
    }
}
