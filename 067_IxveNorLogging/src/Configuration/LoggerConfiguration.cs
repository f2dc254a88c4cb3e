/*
 * Holds one logger's settings; a null Level or Trace means not configured, and Copy clones all
 * settings except FileName under a new name.
 */
namespace IxveNor.Logging.Configuration
{
    public class LoggerConfiguration
    {
        public LoggerConfiguration(string loggerName)
        {
            LoggerName = loggerName;
        }

        public string LoggerName { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public LogLevel? Level { get; set; }

        public bool? Trace { get; set; }

        public int MaximalArchiveFileCount { get; set; }

        public int MaximalFileSize { get; set; }

        /// <summary>
        /// FileName stays null in the copy, so the manager later derives it from the new logger
        /// name.
        /// </summary>
        public LoggerConfiguration Copy(string loggerName)
        {
            return new LoggerConfiguration(loggerName)
            {
                FilePath = FilePath,
                Level = Level,
                MaximalArchiveFileCount = MaximalArchiveFileCount,
                MaximalFileSize = MaximalFileSize,
                Trace = Trace,
            };
        }
    }
}
