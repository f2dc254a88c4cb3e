/*
 * Resolves the effective settings for a named logger and saves the configuration file. The file is
 * read lazily into a dictionary seeded with a base '*' entry of 10 archive files of 10 MB each. A
 * lookup takes the stored entry or a copy of the base, then fills blank settings from the editable
 * default values. Because defaults are applied at lookup time, SetDefaultValues has to run before
 * the loggers it should affect are resolved.
 */
using System;
using System.IO;

namespace IxveNor.Logging.Configuration
{
    public class LoggerConfigurationManager
    {
        /// <summary>
        /// Equals 10485760 bytes, the base maximum file size.
        /// </summary>
        private const int TenMegaByte = 10 * 1024 * 1024;
        private const string CompanyFolder = "IxveNor Software";
        private const string LogFilesFolder = "Logs";
        private const string LogFileNameExtension = ".slog";
        private const string BaseLoggerName = "*";

        /// <summary>
        /// Settings from the host application. Each fills a logger's value only when that value is
        /// blank or null, except ShouldCreateSingleFile, which overrides size and archive count
        /// whenever it is set.
        /// </summary>
        public class EditableDefaultValues
        {
            public string ApplicationName { get; set; }

            public string FilePath { get; set; }

            public LogLevel? LogLevel { get; set; }

            public bool Scoping { get; set; }

            public bool ShouldCreateSingleFile { get; set; }
        }

        public LoggerConfigurationManager(
            ILogIniReader logIniReader,
            ILogIniWriter logIniWriter)
        {
            LogIniReader = logIniReader;
            LogIniWriter = logIniWriter;
            DefaultValues = new EditableDefaultValues();

            // The file is read once, on the first access of Value, with a freshly built base
            // entry.
            LoggerConfigurationDictionary = new Lazy<LoggerConfigurationDictionary>(() =>
            {
                var defaultConfiguration = GetBaseConfiguration();
                return LogIniReader.ReadLoggerConfigurationDictionary(defaultConfiguration);
            });
        }

        private ILogIniReader LogIniReader { get; }
        private ILogIniWriter LogIniWriter { get; }
        private Lazy<LoggerConfigurationDictionary> LoggerConfigurationDictionary { get; }
        private EditableDefaultValues DefaultValues { get; }

        public void SetDefaultValues(Action<EditableDefaultValues> setter)
        {
            setter(DefaultValues);
        }

        public void WriteToConfigFile()
        {
            // A freshly built base is the baseline, so only settings that differ from the built-in
            // base values are written.
            LogIniWriter.Write(LoggerConfigurationDictionary.Value, GetBaseConfiguration());
        }

        public void SetSimpleLoggerConfiguration(SimpleLoggerConfiguration simpleLoggerConfiguration)
        {
            // Also changes the '*' entry, so copies made later for unlisted loggers inherit the
            // new level and trace.
            foreach (var configuration in LoggerConfigurationDictionary.Value.Values)
            {
                configuration.Level = simpleLoggerConfiguration.LogLevel;
                configuration.Trace = simpleLoggerConfiguration.TraceEnabled;
            }
        }

        public LoggerConfiguration GetLoggerConfiguration(string loggerName)
        {
            if (string.IsNullOrWhiteSpace(loggerName)) throw new ArgumentNullException(nameof(loggerName));

            if (!LoggerConfigurationDictionary.Value.TryGetValue(loggerName, out var configuration))
            {
                // The copy is not stored, so each call for an unlisted name builds a new object
                // from the current base.
                configuration = LoggerConfigurationDictionary.Value.Get(BaseLoggerName).Copy(loggerName);
            }

            // For a stored entry this edits the dictionary's own instance, so filled values
            // persist there and are seen by later calls and writes.
            ApplyDefaultValues(configuration, loggerName);

            return configuration;
        }

        private void ApplyDefaultValues(LoggerConfiguration configuration, string loggerName)
        {
            if (string.IsNullOrWhiteSpace(configuration.FilePath))
            {
                configuration.FilePath = GetDefaultFilePath();
            }

            if (string.IsNullOrWhiteSpace(configuration.FileName))
            {
                configuration.FileName = loggerName + LogFileNameExtension;
            }

            // Example: with no Level key and no default LogLevel, the logger ends at Off.
            configuration.Level ??= DefaultValues.LogLevel ?? LogLevel.Off;
            configuration.Trace ??= DefaultValues.Scoping;

            if (DefaultValues.ShouldCreateSingleFile)
            {
                configuration.MaximalFileSize = int.MaxValue;
                configuration.MaximalArchiveFileCount = 1;
            }
        }

        public string GetFullFileName(string loggerName)
        {
            var configuration = GetLoggerConfiguration(loggerName);
            // Example: FilePath 'C:\Logs' for logger 'Db' without a FileName gives
            // 'C:\Logs\Db.slog'.
            return Path.Combine(configuration.FilePath, configuration.FileName);
        }

        private string GetDefaultFilePath()
        {
            if (!string.IsNullOrWhiteSpace(DefaultValues.FilePath))
            {
                return DefaultValues.FilePath;
            }

            // Example: CommonApplicationData\IxveNor Software\Logs\<application>\<user>. The
            // application part is skipped when no application name is set.
            var filePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                CompanyFolder,
                LogFilesFolder);

            if (!string.IsNullOrWhiteSpace(DefaultValues.ApplicationName))
            {
                filePath = Path.Combine(filePath, DefaultValues.ApplicationName);
            }

            return Path.Combine(filePath, Environment.UserName);
        }

        private LoggerConfiguration GetBaseConfiguration()
        {
            return new LoggerConfiguration(BaseLoggerName)
            {
                MaximalArchiveFileCount = 10,
                MaximalFileSize = TenMegaByte
            };
        }
    }
}
