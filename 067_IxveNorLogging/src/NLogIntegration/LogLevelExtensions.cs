/*
 * Maps log levels one to one between this library's LogLevel, NLog's LogLevel and
 * Microsoft.Extensions.Logging's LogLevel. Any value not listed, such as an integer cast to the
 * enum, throws ArgumentOutOfRangeException.
 */
using System;

namespace IxveNor.Logging.NLogIntegration
{
    public static class LogLevelExtensions
    {
        public static NLog.LogLevel ToNLogLevel(this LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Trace: return NLog.LogLevel.Trace;
                case LogLevel.Debug: return NLog.LogLevel.Debug;
                case LogLevel.Info: return NLog.LogLevel.Info;
                case LogLevel.Warn: return NLog.LogLevel.Warn;
                case LogLevel.Error: return NLog.LogLevel.Error;
                case LogLevel.Fatal: return NLog.LogLevel.Fatal;
                case LogLevel.Off: return NLog.LogLevel.Off;
                default: throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }

        public static LogLevel ToIxveNorLogLevel(this Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            switch (logLevel)
            {
                case Microsoft.Extensions.Logging.LogLevel.Trace: return LogLevel.Trace;
                case Microsoft.Extensions.Logging.LogLevel.Debug: return LogLevel.Debug;
                // Information becomes Info and Warning becomes Warn.
                case Microsoft.Extensions.Logging.LogLevel.Information: return LogLevel.Info;
                case Microsoft.Extensions.Logging.LogLevel.Warning: return LogLevel.Warn;
                case Microsoft.Extensions.Logging.LogLevel.Error: return LogLevel.Error;
                // Critical becomes Fatal, and None becomes Off.
                case Microsoft.Extensions.Logging.LogLevel.Critical: return LogLevel.Fatal;
                case Microsoft.Extensions.Logging.LogLevel.None: return LogLevel.Off;
                default: throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }
    }
}
