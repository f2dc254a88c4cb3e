using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using NLog.Config;
using NLog.Extensions.Logging;
using NLog.Targets;

namespace IxveNor.Setup.Controls.Logging
{
    /// <summary>
    /// The SetupLogger of both setup apps: writes the log lines (through NLog) into the file
    /// FileName in the logging directory, and after ChangeLoggerTargetDirectory into the file of
    /// that name in the new directory.
    /// </summary>
    public abstract class FileSetupLogger : SetupLogger
    {
        private string LoggerFileName { get; set; }
        private LogLevel MinimumLevel { get; set; }

        protected FileSetupLogger(IComparablePath loggingDirectory) : base(loggingDirectory)
        {
        }

        /// <summary>
        /// Read while the base constructor runs, so it must be a constant of the subclass.
        /// </summary>
        protected abstract string FileName { get; }

        /// <summary>
        /// Lines below the level are no longer written, also after ChangeLoggerTargetDirectory;
        /// until it is called, all are.
        /// </summary>
        public void SetMinimumLevel(LogLevel level)
        {
            MinimumLevel = level;
            Logger = CreateLogger(new ComparablePath(LoggerFileName).GetDirectoryName());
        }

        protected override string GetLoggerFileName()
        {
            return LoggerFileName;
        }

        protected override ILogger CreateLogger(IComparablePath loggingDirectory)
        {
            LoggerFileName = loggingDirectory.Combine(FileName).NormalizedPath;
            var logFactory = new NLog.LogFactory();
            var configuration = new LoggingConfiguration(logFactory);
            // ChangeLoggerTargetDirectory rewrites the new file while this logger writes to it, so
            // the file is opened for each line only.
            configuration.AddRule(NLog.LogLevel.FromOrdinal((int)MinimumLevel), NLog.LogLevel.Fatal, new FileTarget
            {
                FileName = LoggerFileName,
                KeepFileOpen = false,
                Layout = "${longdate} ${level:uppercase=true} ${message} ${exception:format=tostring}"
            });
            logFactory.Configuration = configuration;
            return new NLogLoggerProvider(new NLogProviderOptions(), logFactory).CreateLogger(FileName);
        }
    }
}
