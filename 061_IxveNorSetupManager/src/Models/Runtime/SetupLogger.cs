/*
 * Forwards every ILogger call to an inner logger, which derived classes supply by overriding
 * CreateLogger and GetLoggerFileName. Besides this technical log, it keeps a user protocol of
 * message factories, which can also be echoed to a view model callback.
 * ChangeLoggerTargetDirectory moves logging to another folder: it backs up any file of the same
 * name there, switches the inner logger, then copies the old log into the new file.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    public class SetupLogger: IUserProtocollLogger, ILogger
    {
        protected ILogger Logger { get; set; }

        private Action<Func<string>> ViewModelLoggingFunction { get; set; }

        private List<Func<string>> UserProtocollLogs { get;  } = new List<Func<string>>();

        public SetupLogger(IComparablePath loggingDirectory)
        {
            Logger = CreateLogger(loggingDirectory);
        }

        public async Task<bool> ChangeLoggerTargetDirectory(IFileSystemManager fileSystemManager, IComparablePath targetDirectory)
        {
            // Ist kein Zielverzeichnis vorhanden?
            if(!fileSystemManager.DirectoryExists(targetDirectory))
            {
                await fileSystemManager.DirectoryCreateAsync(targetDirectory);
            }

            // Read before the logger is switched and read again afterwards, so the two names can
            // be compared before deleting.
            var oldFileLoggerName = new ComparablePath(GetLoggerFileName());

            var targetPath = targetDirectory.Combine(oldFileLoggerName.GetFileName());



            // Prüfen ob es die Protokolldatei schon gibt und eine Sicherungskopie davon anlegen

            if (fileSystemManager.FileExists(targetPath))
            {
                var time = fileSystemManager.GetFileCreationTime(targetPath);
                if (time != null)
                {
                    // The backup keeps the file name, appends its creation time and then the
                    // extension, e.g. "setup" becomes "setup_yyyy_MM_dd_HH_mm_ss" with the digits
                    // filled in. Without a creation time, no backup is made.
                    var backupPath = targetPath.GetDirectoryName().Combine($"{targetPath.GetFileNameWithoutExtension()}_{time.Value.ToString("yyyy_MM_dd_HH_mm_ss")}{targetPath.GetExtension(true)}");
                    await fileSystemManager.CopyFile(targetPath, backupPath);
                }
            }



            Logger = CreateLogger(targetDirectory);
            Logger.LogInformation("Füge Protokolle zusammen. Eintrag wird beim Überschreiben entfernt.");

            // Alte Protokolldatei lesen
            var oldFileLogger = await fileSystemManager.ReadFile(oldFileLoggerName);

            // Beide Protkolle zusammenführen
            var newFileLoggerName = new ComparablePath(GetLoggerFileName());
            // FileMode.Create replaces the new log's content with the old log, which drops the
            // info entry written just above. A failed write only logs an error, and the method
            // still returns true.
            if (!await fileSystemManager.WriteFile(newFileLoggerName, oldFileLogger, FileMode.Create))
            {
                Logger.LogError("Das Log des Setupstarts konnte nicht mit diesem Protokoll zusammengeführt werden.");
            }
            else if (!newFileLoggerName.Equals(oldFileLoggerName))
            {
                // Removes the old log only after a successful merge into a different file.
                await fileSystemManager.DeleteFile(oldFileLoggerName, 1);
            }

            return true;
        }

        /// <summary>
        /// The base class supplies neither a file name nor a logger. A derived class must override
        /// both, since every logging member dereferences Logger.
        /// </summary>
        protected virtual string GetLoggerFileName()
        {
            return null;
        }

        protected virtual ILogger CreateLogger(IComparablePath loggingDirectory)
        {
            return null;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return Logger.BeginScope(state);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return Logger.IsEnabled(logLevel);
        }

        public virtual void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            Logger.Log(logLevel, eventId, state, exception, formatter);
        }

        public void LogProtocoll(Func<string> message, Exception exception)
        {

            Logger.LogError(exception, message());

            // The entry is a deferred factory, so message() runs again whenever the protocol text
            // is built. Unlike the other overload, this one does not forward to the view model
            // callback.
            UserProtocollLogs.Add(() => "FEHLER: {0}. Fehlertext: {1}.".FormatTT(message(), exception?.Message));
        }

        public void LogProtocoll(Func<string> message, bool onlyProtocolAtTheEnd = false)
        {
            Logger.LogInformation(message());

            UserProtocollLogs.Add(message);

            // Messages flagged onlyProtocolAtTheEnd still reach the log and the protocol list but
            // are not shown live.
            if (ViewModelLoggingFunction != null && !onlyProtocolAtTheEnd)
            { 
                ViewModelLoggingFunction(message);               
            }
        }

        public List<Func<string>> GetUserProtocoll()
        {
            // Returns the live list, so callers see later entries and can change it.
            return UserProtocollLogs;
        }

        public virtual ComparablePath GetProtocollPath()
        {
            return new ComparablePath();
        }

        public void SetAddProtocoll(Action<Func<string>> viewModelLoggingFunction)
        {
            ViewModelLoggingFunction = viewModelLoggingFunction;
        }
    }
}
