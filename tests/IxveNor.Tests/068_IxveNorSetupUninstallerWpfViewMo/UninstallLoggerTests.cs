/*
 * Checks that UninstallLogger first writes Deinstallation_Protokoll.txt in its start folder. On
 * ChangeLoggerTargetDirectory it moves the file into the target folder, keeping the lines written
 * so far and keeping the earlier log found there as a backup file.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Models;
using IxveNor.Setup.Uninstaller.Wpf.Models;
using Xunit;

namespace IxveNor.Tests.Setup.Uninstaller.Wpf
{
    public class UninstallLoggerTests
    {
        [Fact]
        public async Task LogFileMovesIntoTheInstallationAndKeepsTheEarlierLog()
        {
            var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var start = Path.Combine(directory, "Temp");
            var target = Path.Combine(directory, "Setup", "Protokoll");
            // The target folder already holds a log before the logger starts, so the move has an
            // earlier log to keep.
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "Deinstallation_Protokoll.txt"), "frühere Deinstallation");
            try
            {
                var logger = new UninstallLogger(new ComparablePath(start));
                logger.LogInformation("Starte Deinstallation von {name}", "Paket");
                // Named placeholders are filled in before the line is written.
                Assert.Contains("Starte Deinstallation von Paket", File.ReadAllText(Path.Combine(start, "Deinstallation_Protokoll.txt")));

                var systemManager = new SystemManager();
                var fileSystemManager = new FileSystemManager(NullLogger.Instance, systemManager, new CheckSumManager(systemManager));
                await logger.ChangeLoggerTargetDirectory(fileSystemManager, new ComparablePath(target));
                logger.LogError("Datei gesperrt");

                // After the move the start file is gone, and the target file holds the lines from
                // before and after the move, with the level written in capitals before the text.
                Assert.False(File.Exists(Path.Combine(start, "Deinstallation_Protokoll.txt")));
                var log = File.ReadAllText(Path.Combine(target, "Deinstallation_Protokoll.txt"));
                Assert.Contains("Starte Deinstallation von Paket", log);
                Assert.Contains("ERROR Datei gesperrt", log);
                // Exactly one backup, named Deinstallation_Protokoll_ plus a suffix, holds the
                // earlier text unchanged.
                var backup = Directory.GetFiles(target, "Deinstallation_Protokoll_*.txt").Single();
                Assert.Equal("frühere Deinstallation", File.ReadAllText(backup));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
