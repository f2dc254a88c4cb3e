/*
 * Adapts an NLog logger to both this library's ILogger and the Microsoft.Extensions.Logging
 * ILogger. Each write goes through TryCall, which checks the level first and then builds an NLog
 * LogEventInfo; the ContentFormatter fills its properties before NLog receives it. Exceptions on
 * that path are swallowed, so the write methods do not throw. Trace scopes are ScopeContext
 * objects that call back through the explicit IDependency members, which expose the trace id and
 * context data kept in NLog's global and async-local diagnostics contexts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Logging.Configuration;
using Microsoft.Extensions.Logging;

namespace IxveNor.Logging.NLogIntegration
{
    public class NLogLogger : ILogger, Microsoft.Extensions.Logging.ILogger, ContentFormatter.IDependency, ScopeContext.IDependency
    {
        private ContentFormatter Formatter { get; }

        public string FileName { get; }

        private NLog.ILogger Logger { get; }

        public NLogLogger(NLog.ILogger logger)
        {
            // Looks up a file target whose name equals the logger name and renders its file name
            // without a log event; FileName is null when no such target exists.
            FileName = logger.Factory.Configuration
                .FindTargetByName<NLog.Targets.FileTarget>(logger.Name)?
                .FileName.Render(null);

            // The formatter gets this instance as its dependency, reaching context data through
            // the explicit IDependency members below.
            Formatter = new ContentFormatter(this);
            Logger = logger;
        }

        public void Debug(string message, object additionalData = null)
        {
            WriteDefaultMessage(LogLevel.Debug, message, additionalData);
        }

        public void Info(string message, object additionalData = null)
        {
            WriteDefaultMessage(LogLevel.Info, message, additionalData);
        }

        public void Warn(string message, object additionalData = null)
        {
            WriteDefaultMessage(LogLevel.Warn, message, additionalData);
        }

        public void Error(string message, object additionalData = null)
        {
            WriteDefaultMessage(LogLevel.Error, message, additionalData);
        }

        public void Error(Exception exception, object additionalData = null)
        {
            WriteDefaultMessage(LogLevel.Error, exception, additionalData);
        }

        public void Fatal(string message, object additionalData = null)
        {
            WriteDefaultMessage(LogLevel.Fatal, message, additionalData);
        }

        public void Fatal(Exception exception, object additionalData = null)
        {
            WriteDefaultMessage(LogLevel.Fatal, exception, additionalData);
        }

        /// <summary>
        /// A null message names the scope after the caller. With Trace disabled, or when
        /// construction throws, null is returned, which a using statement accepts.
        /// </summary>
        public IDisposable Trace(
            string message = null,
            object additionalData = null,
            [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = null
        ) => TryCall(LogLevel.Trace, () => new ScopeContext(this, message ?? callerMemberName, additionalData));

        public void SetMinimumLogLevel(LogLevel level)
        {
            var nLogLevel = level.ToNLogLevel();

            // Only rules whose RuleName equals this logger's name change, so other loggers keep
            // their levels.
            foreach (var logRule in Logger.Factory.Configuration.LoggingRules.Where(x => x.RuleName == Logger.Name))
            {
                // Captured first because SetLoggingLevels resets the rule to the given range; e.g.
                // Warn with trace on ends as Warn to Fatal plus Trace, with Debug and Info off.
                var traceLogging = logRule.IsLoggingEnabledForLevel(NLog.LogLevel.Trace);
                logRule.SetLoggingLevels(nLogLevel, NLog.LogLevel.Fatal);

                if (traceLogging)
                {
                    logRule.EnableLoggingForLevel(NLog.LogLevel.Trace);
                }
            }

            Logger.Factory.ReconfigExistingLoggers();
        }

        public void SetGlobalData(string key, object content)
        {
            // Null content is ignored, so a key cannot be cleared this way; global data is
            // process-wide.
            if (content == null) return;
            NLog.GlobalDiagnosticsContext.Set(key, content);
        }

        public void SetThreadData(string key, object content)
        {
            if (content == null) return;
            // This context flows with the async logical call context, so values follow awaits
            // rather than one thread.
            NLog.MappedDiagnosticsLogicalContext.Set(key, content);
        }

        public void SetTimestampOffset(TimeSpan offset) => Formatter.TimestampOffset = offset;


        private void WriteDefaultMessage(LogLevel logLevel, string message, object additionalData = null)
        {
            TryCall(logLevel, () =>
            {
                WriteDefaultMessageInternal(logLevel, additionalData, info =>
                    info[LogEntry.Message] = message);
            });
        }

        private void WriteDefaultMessage(
            LogLevel logLevel,
            Exception exception,
            object additionalData = null)
        {
            TryCall(logLevel, () =>
            {
                WriteDefaultMessageInternal(logLevel, additionalData, info =>
                {
                    // A null exception gives a null message here instead of throwing.
                    info[LogEntry.Message] = exception?.Message;
                    info[LogEntry.Exception] = Formatter.GetExceptionInfo(exception);
                });
            });
        }

        /// <summary>
        /// Serves the Microsoft.Extensions.Logging path, which has both a formatted message and an
        /// optional exception.
        /// </summary>
        private void WriteDefaultMessage(
            LogLevel logLEvel,
            string message,
            Exception exception,
            object additionalData = null)
        {
            TryCall(logLEvel, () =>
            {
                WriteDefaultMessageInternal(logLEvel, additionalData, info =>
                {
                    info[LogEntry.Message] = message;
                    info[LogEntry.Exception] = Formatter.GetExceptionInfo(exception);
                });
            });
        }

        /// <summary>
        /// The level check precedes the callback, so property building is skipped for disabled
        /// levels; every exception, including one from IsEnabled, is discarded.
        /// </summary>
        private void TryCall(LogLevel logLevel, Action call)
        {
            try
            {
                if (IsEnabled(logLevel))
                {
                    call();
                }
            }
            catch
            {
                // Do nothing
            }
        }

        private T TryCall<T>(LogLevel logLevel, Func<T> call)
        {
            try
            {
                if (IsEnabled(logLevel))
                {
                    return call();
                }
            }
            catch
            {
                // Do nothing
            }

            // Reached when the level is disabled or the call threw, giving null for reference
            // types such as the Trace scope.
            return default;
        }

        private void WriteDefaultMessageInternal(
            LogLevel logLevel,
            object additionalData = null,
            Action<IDictionary<object, object>> logSetter = null)
        {
            // The level is set first because its text is passed to the formatter as the level
            // name.
            var log = new NLog.LogEventInfo { Level = logLevel.ToNLogLevel() };
            Formatter.SetupProperties(log.Properties, Logger.Name, log.Level.ToString(), additionalData, logSetter);
            Logger.Log(log);
        }

        IEnumerable<string> ContentFormatter.IDependency.GlobalContextNames => NLog.GlobalDiagnosticsContext.GetNames();
        object ContentFormatter.IDependency.GetGlobalContextObject(string name) => NLog.GlobalDiagnosticsContext.GetObject(name);
        IEnumerable<string> ContentFormatter.IDependency.ThreadContextNames => NLog.MappedDiagnosticsLogicalContext.GetNames();
        object ContentFormatter.IDependency.GetThreadContextObject(string name) => NLog.MappedDiagnosticsLogicalContext.GetObject(name);

        string ScopeContext.IDependency.CurrentTraceId
        {
            // Kept in the async-local context under 'TraceId', so it is shared by every instance
            // of this class in the same async flow.
            get => NLog.MappedDiagnosticsLogicalContext.Get("TraceId");
            set => NLog.MappedDiagnosticsLogicalContext.Set("TraceId", value);
        }

        void ScopeContext.IDependency.WriteMessage(
            object additionalData,
            Action<IDictionary<object, object>> logSetter)
        {
            TryCall(LogLevel.Trace, () =>
            {
                WriteDefaultMessageInternal(LogLevel.Trace, additionalData, logSetter);
            });
        }

        void Microsoft.Extensions.Logging.ILogger.Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            var message = formatter(state, exception);

            // The Microsoft level is mapped to this library's level, and then to NLog's level in
            // the shared write path.
            WriteDefaultMessage(logLevel.ToIxveNorLogLevel(), message, exception);
        }

        bool Microsoft.Extensions.Logging.ILogger.IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel) => Logger.IsEnabled(logLevel.ToIxveNorLogLevel().ToNLogLevel());

        public bool IsEnabled(LogLevel logLevel) => Logger.IsEnabled(logLevel.ToNLogLevel());

        /// <summary>
        /// NoInlining keeps this method as its own stack frame while GetCleanStackFrames is read
        /// below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        IDisposable Microsoft.Extensions.Logging.ILogger.BeginScope<TState>(TState state)
        {
            if (IsEnabled(LogLevel.Trace))
            {
                switch (state)
                {
                    // Structured template state is named by its ToString text and carries no extra
                    // data.
                    case IReadOnlyList<KeyValuePair<string, object>> _:
                        return new ScopeContext(this, state.ToString(), null);
                    case string message:
                        return new ScopeContext(this, message, null);
                    // Any other non-null state becomes the scope's data, named after the first
                    // method GetCleanStackFrames returns; only null state reaches the default
                    // case.
                    case object _:
                        {
                            var methodName = ApplicationData.GetCleanStackFrames()
                                .Select(x => x.GetMethod().Name)
                                .FirstOrDefault();

                            return new ScopeContext(this, methodName, state);
                        }
                    default:
                        return new ScopeContext(this, null, null);
                }
            }
            else
            {
                // No scope exists when Trace is disabled; a using statement over null disposes
                // nothing.
                return null;
            }
        }

        /// <summary>
        /// Explicit implementation, reachable only through the library's ILogger interface.
        /// </summary>
        void ILogger.SetCallerStackFrameCount(int count)
        {
            Formatter.CallerStackFrameCount = count;
        }
    }
}
