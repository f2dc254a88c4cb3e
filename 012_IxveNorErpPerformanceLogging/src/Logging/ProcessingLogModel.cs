using System;
using System.Text.Json;

// ReSharper disable once CheckNamespace
namespace IxveNor.Erp.PerformanceLogging.Logging
{
    public class ProcessingLogModel
    {
        /// <summary>
        /// The timestamp is formatted as a 24-hour time with milliseconds, and its DateTime kind is
        /// not converted. When no timestamp is given, it stays null.
        /// </summary>
        protected ProcessingLogModel(string key, bool start = true, DateTime? timeStamp = null)
        {
            Message = key;
            Start = start;
            OriginalTimeStamp = timeStamp?.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
        
        public bool Start { get; set; }
        public string OriginalTimeStamp { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Start logging for some process
        /// </summary>
        /// <param name="key">process name</param>
        public static void LogStart(string key)
        {
            // No timestamp is passed, so start entries always carry a null OriginalTimeStamp.
            Write(new ProcessingLogModel(key));
        }

        /// <summary>
        /// Stop logging for some process
        /// </summary>
        /// <param name="key">process name</param>
        public static void LogStop(string key, DateTime? timeStamp = null)
        {
            Write(new ProcessingLogModel(key, false, timeStamp));
        }
        
        protected static void Write(ProcessingLogModel model)
        {
            // The generic Serialize uses the static type ProcessingLogModel, so properties added
            // by derived classes are left out of the JSON.
            PerformanceLogger.Instance.Debug(JsonSerializer.Serialize(model));
        }
    }
}
