using System.IO;
using System.Reflection;

namespace IxveNor.Logging.Configuration
{
    /// <summary>
    /// Settings for a LoggerFactory. Every value may stay null; LoggerFactory then falls back to the
    /// entry assembly, the process and the app base directory.
    /// </summary>
    public class LoggerFactoryConfiguration
    {
        public Assembly ApplicationAssembly { get; set; }

        public string ApplicationName { get; set; }

        /// <summary>
        /// Folder of the ".logini" settings file.
        /// </summary>
        public DirectoryInfo LokaleDatenDirectory { get; set; }

        /// <summary>
        /// Default folder of the log files.
        /// </summary>
        public DirectoryInfo LogFileDirectory { get; set; }

        public bool ShouldCreateSingleFile { get; set; }
    }
}
