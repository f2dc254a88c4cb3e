/*
 * Builds the properties of one log event. It first copies every global context entry and then
 * every thread context entry from IDependency. It then sets the fixed LogEntry keys: both
 * timestamps, level, logger name, host and process data and the caller frames. Finally it adds any
 * extra data and calls the caller's callback. Host data is gathered once and shared by all events;
 * process data is read anew for each event. GetExceptionInfo turns an exception and its inner
 * exceptions into nested dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace IxveNor.Logging.NLogIntegration
{
    /// <summary>
    /// Fills the properties of one log event with the LogEntry keys.
    /// </summary>
    public class ContentFormatter
    {
        public interface IDependency
        {
            IEnumerable<string> GlobalContextNames { get; }

            object GetGlobalContextObject(string name);

            IEnumerable<string> ThreadContextNames { get; }

            object GetThreadContextObject(string name);
        }

        /// <summary>
        /// Lazy builds this on the first event only; every later event stores the same dictionary
        /// instance.
        /// </summary>
        private static readonly Lazy<Dictionary<string, object>> HostInfo = new Lazy<Dictionary<string, object>>(() =>
            new Dictionary<string, object>
            {
                [LogEntry.HostEntry.Name] = Environment.MachineName,
                [LogEntry.HostEntry.Version] = Environment.OSVersion.ToString(),
                [LogEntry.HostEntry.UserName] = Environment.UserName,
                [LogEntry.HostEntry.Is64Bit] = Environment.Is64BitOperatingSystem,
            });

        public ContentFormatter(IDependency dependency)
        {
            Dependency = dependency;
        }

        private IDependency Dependency { get; }

        /// <summary>
        /// Added to the local time to give the ServerTimeStamp.
        /// </summary>
        public TimeSpan TimestampOffset { get; set; }

        /// <summary>
        /// Number of frames, starting at the method that logged, written as CallerStack.
        /// </summary>
        public int CallerStackFrameCount { get; set; } = 1;

        public void SetupProperties(
            IDictionary<object, object> properties,
            string loggerName,
            string logLevel,
            object additionalData,
            Action<IDictionary<object, object>> logSetter)
        {
            // Context data first, so the fixed keys below win over equally named context entries.
            // The thread context holds the current TraceId of a scope.
            foreach (var name in Dependency.GlobalContextNames)
            {
                properties[name] = Dependency.GetGlobalContextObject(name);
            }

            foreach (var name in Dependency.ThreadContextNames)
            {
                // Thread context comes after global context, so a thread entry replaces a global
                // entry of the same name.
                properties[name] = Dependency.GetThreadContextObject(name);
            }

            var timeStamp = DateTimeOffset.Now;
            // The round-trip format "o" writes the local time with its UTC offset and fractional
            // seconds.
            properties[LogEntry.TimeStamp] = timeStamp.ToString("o");
            // With the default TimestampOffset of zero this equals TimeStamp.
            properties[LogEntry.ServerTimeStamp] = timeStamp.Add(TimestampOffset).ToString("o");
            properties[LogEntry.LogLevel] = logLevel;
            properties[LogEntry.Name] = loggerName;
            properties[LogEntry.Host] = HostInfo.Value;
            properties[LogEntry.Process] = GetProcessInfo();
            // Take with 1 keeps only the logging method; 0 or a negative count gives an empty
            // array. Each frame becomes the declaring type's full name, a dot and the method name.
            properties[LogEntry.CallerStack] = ApplicationData.GetCleanStackFrames()
                .Take(CallerStackFrameCount)
                .Select(x => $"{x.GetMethod().DeclaringType.FullName}.{x.GetMethod().Name}")
                .ToArray();

            // With null data the LogData key is left out rather than set to null.
            if (additionalData != null)
            {
                properties[LogEntry.LogData] = additionalData;
            }

            // Runs last so the callback can replace any key set above; ScopeContext sets Message
            // and trace ids this way.
            logSetter?.Invoke(properties);
        }

        public object GetExceptionInfo(Exception exception)
        {
            if (exception == null)
            {
                return null;
            }

            var info = new Dictionary<string, object>
            {
                ["Type"] = exception.GetType().FullName,
                [LogEntry.Message] = exception.Message,
                ["StackTrace"] = exception.StackTrace,
            };

            // Only InnerException is followed, one level of nesting per link in the chain; null
            // input returns null.
            if (exception.InnerException != null)
            {
                info["InnerException"] = GetExceptionInfo(exception.InnerException);
            }

            return info;
        }

        private static Dictionary<string, object> GetProcessInfo()
        {
            // The Process object is disposed once the values are copied into the dictionary.
            using (var process = Process.GetCurrentProcess())
            {
                return new Dictionary<string, object>
                {
                    [LogEntry.ProcessEntry.FileName] = process.MainModule?.FileName,
                    [LogEntry.ProcessEntry.Name] = process.ProcessName,
                    [LogEntry.ProcessEntry.Is64Bit] = Environment.Is64BitProcess,
                    [LogEntry.ProcessEntry.ProcessId] = process.Id,
                    [LogEntry.ProcessEntry.ThreadId] = Environment.CurrentManagedThreadId,
                    [LogEntry.ProcessEntry.Runtime] = RuntimeInformation.FrameworkDescription,
                    [LogEntry.ProcessEntry.PrivateBytes] = process.PrivateMemorySize64,
                };
            }
        }
    }
}
