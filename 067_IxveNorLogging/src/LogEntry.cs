/*
 * Key names for log entry properties. NLogLogger stores the message and exception under Message
 * and Exception, and HostEntry and ProcessEntry hold further keys grouped separately.
 */
namespace IxveNor.Logging
{
    public static class LogEntry
    {
        public static class HostEntry
        {
            public const string Name = "Name";
            public const string Version = "Version";
            public const string UserName = "UserName";
            /// <summary>
            /// Same text '64Bit' as ProcessEntry.Is64Bit, and the Name keys all read 'Name', so
            /// keys only differ within their own group.
            /// </summary>
            public const string Is64Bit = "64Bit";
        }
        
        public static class ProcessEntry
        {
            public const string FileName = "FileName";
            public const string Name = "Name";
            public const string Is64Bit = "64Bit";
            public const string ProcessId = "ProcessId";
            public const string ThreadId = "ThreadId";
            public const string Runtime = "Runtime";
            public const string PrivateBytes = "PrivateBytes";
        }
        
        public const string CallerStack = "CallerStack";
        public const string Exception = "Exception";
        public const string Host = "Host";
        public const string LogData = "LogData";
        public const string LogLevel = "LogLevel";
        public const string Message = "Message";
        public const string Name = "Name";
        public const string ParentTraceId = "ParentTraceId";
        public const string Process = "Process";
        public const string ServerTimeStamp = "ServerTimeStamp";
        public const string TimeStamp = "TimeStamp";
        public const string TraceId = "TraceId";
    }
}
