/*
 * Logging contract extending the Microsoft.Extensions.Logging logger with level-named methods,
 * trace scopes and runtime changes to minimum level, caller stack depth, context data and
 * timestamp offset.
 */
using System;
using System.Runtime.CompilerServices;

namespace IxveNor.Logging
{
    public interface ILogger : Microsoft.Extensions.Logging.ILogger
    {
        string FileName { get; }

        /// <summary>
        /// The compiler fills callerMemberName with the calling member, which NLogLogger uses as
        /// the scope name when message is null.
        /// </summary>
        IDisposable Trace(
            string message = null,
            object additionalData = null,
            [CallerMemberName] string callerMemberName = null);

        void Debug(string message, object additionalData = null);

        void Info(string message, object additionalData = null);

        void Warn(string message, object additionalData = null);

        void Error(string message, object additionalData = null);

        void Error(Exception exception, object additionalData = null);

        void Fatal(string message, object additionalData = null);

        void Fatal(Exception exception, object additionalData = null);

        void SetMinimumLogLevel(LogLevel level);

        void SetCallerStackFrameCount(int count);

        void SetGlobalData(string key, object content);

        void SetThreadData(string key, object content);

        void SetTimestampOffset(TimeSpan offset);

        bool IsEnabled(LogLevel logLevel);
    }
}
