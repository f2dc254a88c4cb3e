/*
 * Implements both the IxveNor logging interface and the Microsoft.Extensions.Logging interface
 * with members that do nothing, so any code holding either interface can log without output. The
 * write methods discard their arguments, both IsEnabled methods report false, and Trace and
 * BeginScope return null. The setters store nothing, so the order of calls does not matter.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Logging;
using System;
using ILogger = IxveNor.Logging.ILogger;

namespace IxveNor.Erp.PerformanceLogging
{
    public class DebugLogger : ILogger, Microsoft.Extensions.Logging.ILogger
    {
        void ILogger.Debug(string message, object additionalData)
        {
        }

        void ILogger.Error(string message, object additionalData)
        {
        }

        void ILogger.Error(Exception exception, object additionalData)
        {
        }

        void ILogger.Fatal(string message, object additionalData)
        {
        }

        void ILogger.Fatal(Exception exception, object additionalData)
        {
        }

        void ILogger.Info(string message, object additionalData)
        {
        }
        
        string ILogger.FileName { get; }

        IDisposable ILogger.Trace(string message, object additionalData, string callerMemberName)
        {
            // A using block accepts this null value and skips disposal, so wrapping a Trace call
            // in using still works.
            return null;
        }

        void ILogger.Warn(string message, object additionalData)
        {
        }

        bool ILogger.IsEnabled(IxveNor.Logging.LogLevel logLevel)
        {
            // Callers that check this first see every level as disabled and can skip building
            // messages.
            return false;
        }

        void ILogger.SetMinimumLogLevel(IxveNor.Logging.LogLevel level)
        {
        }

        void ILogger.SetCallerStackFrameCount(int count)
        {
        }

        void ILogger.SetGlobalData(string key, object content)
        {
        }

        void ILogger.SetThreadData(string key, object content)
        {
        }

        void ILogger.SetTimestampOffset(TimeSpan offset)
        {
        }

        void Microsoft.Extensions.Logging.ILogger.Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, EventId eventId, TState state, System.Exception exception, Func<TState, System.Exception, string> formatter)
        {
        }

        bool Microsoft.Extensions.Logging.ILogger.IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            // Same answer as the IxveNor IsEnabled, for the Microsoft interface's levels.
            return false;
        }

        IDisposable Microsoft.Extensions.Logging.ILogger.BeginScope<TState>(TState state)
        {
            // Like Trace, this returns a null scope that a using statement tolerates.
            return null;
        }

        /// <summary>
        /// This public method is not part of either interface; it ignores both counts.
        /// </summary>
        public void ConfigureFileRemovalAfterDays(int maxArchiveDays, int maxArchiveFiles = 0)
        {
        }
    }
}
