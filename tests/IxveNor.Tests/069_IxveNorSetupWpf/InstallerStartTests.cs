/*
 * Checks the installer's start. It covers how StartArguments reads the command line, how /LogDebug
 * lets debug lines into the InstallerLogger file, and where that file lies before and after
 * ChangeLoggerTargetDirectory moves it, including a move into its own directory. Each logging test
 * uses a fresh random temp directory, which the test never creates itself and deletes in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Models.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Wpf.Models;
using Xunit;

namespace IxveNor.Tests.Setup.Wpf
{
    public class InstallerStartTests
    {
        /// <summary>
        /// Turns backslashes in the reported path into the platform separator, so the path compares
        /// with Path.Combine results and opens with File on any system.
        /// </summary>
        private static string ProtocolPath(InstallerLogger logger) => logger.GetProtocollPath().NormalizedPath.Replace('\\', Path.DirectorySeparatorChar);

        [Fact]
        public void StartArgumentsBecomeTheInstallerArguments()
        {
            var notParsed = new List<string>();

            // A path with spaces may arrive unquoted, split over several arguments.
            var arguments = StartArguments.Read(new[] { "/Silent", "/installpath=C:\\Program", "Files\\IxveNor", "/NoBackup", "/unbekannt" }, notParsed);

            Assert.True(arguments.Silent);
            Assert.True(arguments.NoBackup);
            // An install path alone does not turn on the ini file mode.
            Assert.False(arguments.AutomaticInstallWithIniFile);
            Assert.Equal("C:\\Program Files\\IxveNor", arguments.AutomaticInstallationInstallPath);
            Assert.Equal(new[] { "/unbekannt" }, notParsed);
        }

        [Theory]
        [InlineData(new string[0], false)]
        [InlineData(new[] { "/LogDebug" }, true)]
        public void DebugLinesReachTheLogOnlyWithLogdebug(string[] args, bool written)
        {
            var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var logger = new InstallerLogger(new ComparablePath(directory));
                var configuration = new SetupRuntimeConfiguration(logger, logger, null, null, null, null, null, null, null, null);
                configuration.SetCommandLineOptions(StartArguments.Read(args, new List<string>()));
                // GetLogLevel is read only after SetCommandLineOptions, since the level depends on
                // the given arguments; without /LogDebug the debug line is filtered out.
                logger.SetMinimumLevel(configuration.GetLogLevel());
                logger.LogDebug("Pruefe Pfad");
                logger.LogInformation("Beginne Installation");

                var log = File.ReadAllText(ProtocolPath(logger));
                Assert.Contains("Beginne Installation", log);
                // Lines carry the level in capitals before the text, as in "DEBUG Pruefe Pfad".
                Assert.Equal(written, log.Contains("DEBUG Pruefe Pfad"));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public async Task ProtocolOfTheLastPagesIsTheLogFileAlsoAfterItMovedIntoTheInstallation()
        {
            var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var target = Path.Combine(directory, "Setup", "Protokoll");
            try
            {
                var logger = new InstallerLogger(new ComparablePath(directory));
                logger.LogInformation("Beginne Installation");
                // Before any move, the log is Installation.log directly in the start directory.
                Assert.Equal(Path.Combine(directory, "Installation.log"), ProtocolPath(logger));

                var systemManager = new SystemManager();
                // The target folder is not created here; after the move the path points into it,
                // and the earlier line is still in the file.
                await logger.ChangeLoggerTargetDirectory(new FileSystemManager(NullLogger.Instance, systemManager, new CheckSumManager(systemManager)), new ComparablePath(target));

                Assert.Equal(Path.Combine(target, "Installation.log"), ProtocolPath(logger));
                Assert.Contains("Beginne Installation", File.ReadAllText(ProtocolPath(logger)));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public async Task LogFileStaysWhenItIsMovedIntoTheDirectoryItIsIn()
        {
            var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var logger = new InstallerLogger(new ComparablePath(directory));
                logger.LogInformation("Beginne Installation");

                var systemManager = new SystemManager();
                // Moving into the directory the log already lies in must keep the file and its
                // contents.
                await logger.ChangeLoggerTargetDirectory(new FileSystemManager(NullLogger.Instance, systemManager, new CheckSumManager(systemManager)), new ComparablePath(directory));

                Assert.Contains("Beginne Installation", File.ReadAllText(ProtocolPath(logger)));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
