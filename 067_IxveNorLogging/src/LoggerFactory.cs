/*
 * Creates NLog-backed loggers whose settings are read from and written to a per-application
 * ".logini" file. The constructor builds a lines reader/writer for that file, wraps it in an ini
 * reader and writer, and hands both to a configuration manager. It then registers default values
 * for application name, log level, file path and single-file mode before building the NLog factory
 * on that manager. Both CreateLogger entry points resolve names through that one factory.
 * SetSimpleLoggerConfiguration applies new settings and then saves them to the same file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using IxveNor.Logging.Configuration;
using IxveNor.Logging.NLogIntegration;

namespace IxveNor.Logging
{
    public class LoggerFactory : Microsoft.Extensions.Logging.ILoggerProvider, IDisposable
    {
        public LoggerFactory()
            : this(new LoggerFactoryConfiguration())
        {
        }

        public LoggerFactory(LoggerFactoryConfiguration factoryConfiguration)
        {
            // The default logger name comes only from the assembly or process; an explicit
            // ApplicationName does not affect it.
            DefaultLoggerName = GetDefaultLoggerName(factoryConfiguration);

            var directory = GetLogIniDirectory(factoryConfiguration);
            var file = GetLogIniFileName(factoryConfiguration);
            var lokaleDatenLinesReaderWriter = new LokaleDatenLinesReaderWriter(directory, file);

            var reader = new LogIniReader(lokaleDatenLinesReaderWriter);
            var writer = new LogIniWriter(lokaleDatenLinesReaderWriter);

            var loggerConfigurationManager = new LoggerConfigurationManager(reader, writer);

            loggerConfigurationManager.SetDefaultValues(
                x => { x.ApplicationName = GetApplicationName(factoryConfiguration); });

            // Running under a unit test raises the default level to Debug so tests see more
            // output; otherwise it is Info.
            loggerConfigurationManager.SetDefaultValues(
                x => { x.LogLevel = UnitTestDetector.IsInUnitTest ? LogLevel.Debug : LogLevel.Info; });

            // With no LogFileDirectory configured, the default FilePath is null.
            loggerConfigurationManager.SetDefaultValues(
                x => { x.FilePath = factoryConfiguration.LogFileDirectory?.FullName; });

            loggerConfigurationManager.SetDefaultValues(
                x => { x.ShouldCreateSingleFile = factoryConfiguration.ShouldCreateSingleFile; });

            NLogFactory = new NLogFactory(loggerConfigurationManager);
        }

        private NLogFactory NLogFactory { get; }

        public string DefaultLoggerName { get; }

        public ILogger CreateLogger(string loggerName)
        {
            // Null, empty or whitespace-only names all fall back to DefaultLoggerName, so callers
            // without a name share one logger.
            if (string.IsNullOrWhiteSpace(loggerName))
            {
                loggerName = DefaultLoggerName;
            }

            return NLogFactory.GetOrCreateLogger(loggerName);
        }

        public void SetSimpleLoggerConfiguration(SimpleLoggerConfiguration simpleLoggerConfiguration)
        {
            NLogFactory.SetSimpleLoggerConfiguration(simpleLoggerConfiguration);
            // Settings are applied to the factory first so that the file write stores the
            // configuration that is now in effect.
            NLogFactory.LoggerConfigurationManager.WriteToConfigFile();
        }

        private static string GetDefaultLoggerName(LoggerFactoryConfiguration configuration)
        {
            return configuration.ApplicationAssembly?.GetName()?.Name ?? Process.GetCurrentProcess().ProcessName;
        }

        private static string GetApplicationName(LoggerFactoryConfiguration configuration)
        {
            // The explicit ApplicationName wins; otherwise the assembly name is used, and then the
            // process name.
            return configuration.ApplicationName ?? configuration.ApplicationAssembly?.GetName()?.Name
                   ?? Process.GetCurrentProcess().ProcessName;
        }

        /// <summary>
        /// Example: an assembly named "Shop" gives "Shop.logini". If no assembly name is found, the
        /// entry assembly is tried, then the process name. Any exception during these lookups
        /// yields "app.logini".
        /// </summary>
        public static string GetLogIniFileName(LoggerFactoryConfiguration configuration)
        {
            try
            {
                var file = configuration?.ApplicationAssembly?.GetName().Name;
                if (string.IsNullOrWhiteSpace(file))
                {
                    file = Assembly.GetEntryAssembly()?.GetName().Name;
                }

                if (string.IsNullOrWhiteSpace(file))
                {
                    file = Process.GetCurrentProcess().ProcessName;
                }

                return file + ".logini";
            }
            catch
            {
                return "app.logini";
            }
        }

        /// <summary>
        /// Tried in order: the configured local data directory, the app base directory, the main
        /// module's folder, and finally the current working directory.
        /// </summary>
        public static string GetLogIniDirectory(LoggerFactoryConfiguration configuration)
        {
            if (!string.IsNullOrWhiteSpace(configuration?.LokaleDatenDirectory?.FullName))
            {
                return configuration?.LokaleDatenDirectory.FullName;
            }

            if (!string.IsNullOrWhiteSpace(AppContext.BaseDirectory))
            {
                return AppContext.BaseDirectory;
            }

            if (!string.IsNullOrWhiteSpace(Process.GetCurrentProcess().MainModule.FileName))
            {
                return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            }

            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Microsoft.Extensions.Logging category names go through the public CreateLogger, so blank
        /// categories also map to the default logger.
        /// </summary>
        Microsoft.Extensions.Logging.ILogger Microsoft.Extensions.Logging.ILoggerProvider.CreateLogger(
            string categoryName)
        {
            return CreateLogger(categoryName);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LoggerFactory()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool isItSafeToCallDispose)
        {
        }
    }
}
