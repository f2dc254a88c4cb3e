using System;
using System.Collections.Generic;
using System.IO;
using IxveNor.Logging.Configuration;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace IxveNor.Logging.NLogIntegration
{
    /// <summary>
    /// One NLog LogFactory for all loggers. Each logger gets a file target and a logging rule named
    /// after it, set up from its LoggerConfiguration.
    /// </summary>
    public class NLogFactory
    {
        private readonly object _lock = new object();

        public NLogFactory(LoggerConfigurationManager loggerConfigurationManager)
        {
            LoggerConfigurationManager = loggerConfigurationManager;
            LogFactory = new NLog.LogFactory();
            LogFactory.Configuration = new LoggingConfiguration(LogFactory);
        }

        public LoggerConfigurationManager LoggerConfigurationManager { get; }

        private NLog.LogFactory LogFactory { get; }

        private Dictionary<string, ILogger> Loggers { get; } = new(StringComparer.OrdinalIgnoreCase);

        public ILogger GetOrCreateLogger(string loggerName)
        {
            lock (_lock)
            {
                if (Loggers.TryGetValue(loggerName, out var logger))
                {
                    return logger;
                }

                var configuration = LoggerConfigurationManager.GetLoggerConfiguration(loggerName);

                var target = new FileTarget(loggerName)
                {
                    FileName = Path.Combine(configuration.FilePath, configuration.FileName),
                    ArchiveAboveSize = configuration.MaximalFileSize,
                    MaxArchiveFiles = configuration.MaximalArchiveFileCount,
                    Layout = new JsonLayout
                    {
                        IncludeEventProperties = true,
                        ExcludeEmptyProperties = true,
                        MaxRecursionLimit = 10,
                    },
                };

                var rule = new LoggingRule(loggerName) { LoggerNamePattern = loggerName };
                rule.Targets.Add(target);
                SetLevels(rule, configuration.Level ?? LogLevel.Off, configuration.Trace ?? false);

                // The target has to be in the configuration before NLogLogger looks up its file name.
                LogFactory.Configuration.AddTarget(target);
                LogFactory.Configuration.LoggingRules.Add(rule);
                LogFactory.ReconfigExistingLoggers();

                logger = new NLogLogger(LogFactory.GetLogger(loggerName));
                Loggers.Add(loggerName, logger);
                return logger;
            }
        }

        /// <summary>
        /// Sets level and trace switch in the configuration manager and in the rules of all loggers
        /// created so far.
        /// </summary>
        public void SetSimpleLoggerConfiguration(SimpleLoggerConfiguration simpleLoggerConfiguration)
        {
            lock (_lock)
            {
                LoggerConfigurationManager.SetSimpleLoggerConfiguration(simpleLoggerConfiguration);

                foreach (var rule in LogFactory.Configuration.LoggingRules)
                {
                    SetLevels(rule, simpleLoggerConfiguration.LogLevel, simpleLoggerConfiguration.TraceEnabled);
                }

                LogFactory.ReconfigExistingLoggers();
            }
        }

        /// <summary>
        /// The level enables itself up to Fatal; Trace is a separate switch for scopes.
        /// </summary>
        private static void SetLevels(LoggingRule rule, LogLevel level, bool trace)
        {
            rule.SetLoggingLevels(level.ToNLogLevel(), NLog.LogLevel.Fatal);

            if (trace)
            {
                rule.EnableLoggingForLevel(NLog.LogLevel.Trace);
            }
        }
    }
}
