/*
 * Each test builds a LoggerFactory over its own temp folder, which serves as both
 * LokaleDatenDirectory and LogFileDirectory. It logs through the factory, then reads the logger's
 * file back as one JSON object per line and checks the keys named by LogEntry. The tests cover
 * entry contents, per-logger levels from a logini file and their rewrite by
 * SetSimpleLoggerConfiguration, and nested trace scopes with their ids. xUnit makes a new instance
 * per test, so each test gets a fresh folder, which Dispose deletes with its contents.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using IxveNor.Logging;
using IxveNor.Logging.Configuration;
using Microsoft.Extensions.Logging;
using Xunit;
using LogLevel = IxveNor.Logging.LogLevel;
using LoggerFactory = IxveNor.Logging.LoggerFactory;

namespace IxveNor.Tests.Logging
{
    public class LoggerFactoryTests : IDisposable
    {
        private readonly DirectoryInfo _folder =
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ixvenor-log-" + Guid.NewGuid().ToString("N")));

        public void Dispose() => _folder.Delete(true);

        private LoggerFactory NewFactory() => new LoggerFactory(new LoggerFactoryConfiguration
        {
            ApplicationAssembly = typeof(LoggerFactoryTests).Assembly,
            LokaleDatenDirectory = _folder,
            LogFileDirectory = _folder,
        });

        /// <summary>
        /// Gives an empty array for a missing file, so a test fails on the count rather than with
        /// FileNotFoundException; any line that is not JSON throws in JsonDocument.Parse.
        /// </summary>
        private static JsonElement[] ReadEntries(string fileName) =>
            File.Exists(fileName)
                ? File.ReadAllLines(fileName).Select(x => JsonDocument.Parse(x).RootElement).ToArray()
                : new JsonElement[0];

        [Fact]
        public void WritesEntriesWithLogEntryKeysIntoLoggersFile()
        {
            var logger = NewFactory().CreateLogger("Buchhaltung");

            logger.Info("Beleg gebucht", new { Beleg = 4711 });
            logger.Error(new InvalidOperationException("kaputt", new ArgumentException("innen")));

            // The file name is the logger name plus ".slog", placed in LogFileDirectory.
            Assert.Equal(Path.Combine(_folder.FullName, "Buchhaltung.slog"), logger.FileName);
            var entries = ReadEntries(logger.FileName);
            Assert.Equal(2, entries.Length);
            var info = entries[0];
            Assert.Equal("Beleg gebucht", info.GetProperty(LogEntry.Message).GetString());
            Assert.Equal("Info", info.GetProperty(LogEntry.LogLevel).GetString());
            Assert.Equal("Buchhaltung", info.GetProperty(LogEntry.Name).GetString());
            // The anonymous object's members land as properties under LogData.
            Assert.Equal(4711, info.GetProperty(LogEntry.LogData).GetProperty("Beleg").GetInt32());
            Assert.Equal(Environment.MachineName, info.GetProperty(LogEntry.Host).GetProperty(LogEntry.HostEntry.Name).GetString());
            Assert.True(info.GetProperty(LogEntry.Process).GetProperty(LogEntry.ProcessEntry.ProcessId).GetInt32() > 0);
            Assert.True(info.TryGetProperty(LogEntry.TimeStamp, out _));
            Assert.True(info.TryGetProperty(LogEntry.ServerTimeStamp, out _));
            // The first CallerStack line names the method that called the logger.
            Assert.Contains(nameof(WritesEntriesWithLogEntryKeysIntoLoggersFile), info.GetProperty(LogEntry.CallerStack)[0].GetString());
            var exception = entries[1].GetProperty(LogEntry.Exception);
            Assert.Equal("Error", entries[1].GetProperty(LogEntry.LogLevel).GetString());
            // An exception logged without text takes the exception's own message, and its inner
            // exception nests under "InnerException" with its own Message key.
            Assert.Equal("kaputt", entries[1].GetProperty(LogEntry.Message).GetString());
            Assert.Equal("innen", exception.GetProperty("InnerException").GetProperty(LogEntry.Message).GetString());
        }

        [Fact]
        public void LogIniSetsLevelPerLoggerAndSimpleConfigurationRewritesIt()
        {
            // The section named after the logger sets that logger's level to Warn, so the Info
            // line below is dropped.
            File.WriteAllLines(Path.Combine(_folder.FullName, "IxveNor.Tests.logini"), new[] { "[Streng]", "Level=Warn" });
            var factory = NewFactory();
            var logger = factory.CreateLogger("Streng");

            logger.Info("unter dem Level");
            logger.Warn("geschrieben");
            // The new level also reaches the logger made before it, so the Warn after this is
            // dropped. The file is rewritten with a "[*]" section at the top, while the "[Streng]"
            // section stays.
            factory.SetSimpleLoggerConfiguration(new SimpleLoggerConfiguration { LogLevel = LogLevel.Error });
            logger.Warn("jetzt unter dem Level");
            logger.Error("auch geschrieben");

            var messages = ReadEntries(logger.FileName).Select(x => x.GetProperty(LogEntry.Message).GetString());
            Assert.Equal(new[] { "geschrieben", "auch geschrieben" }, messages);
            var ini = File.ReadAllLines(Path.Combine(_folder.FullName, "IxveNor.Tests.logini"));
            Assert.Equal("[*]", ini[0]);
            Assert.Equal("Level=Error", ini[1]);
            Assert.Contains("[Streng]", ini);
        }

        [Fact]
        public void TraceAndBeginScopeWriteBeginAndEndWithTraceIds()
        {
            var factory = NewFactory();
            factory.SetSimpleLoggerConfiguration(new SimpleLoggerConfiguration { LogLevel = LogLevel.Info, TraceEnabled = true });
            // The factory also serves as an ILoggerProvider for Microsoft.Extensions.Logging; the
            // last assertion expects the same instance for the same name.
            Microsoft.Extensions.Logging.ILogger melLogger = ((ILoggerProvider)factory).CreateLogger("Lauf");
            var logger = factory.CreateLogger("Lauf");

            using (logger.Trace("Monatsabschluss"))
            {
                // The scope's template is filled in like a message, giving "Konto 1000"; the Debug
                // line is below the Info level and is not written.
                using (melLogger.BeginScope("Konto {Nummer}", 1000))
                {
                    melLogger.LogInformation("Saldo {Saldo}", 12);
                    melLogger.LogDebug("unter dem Level");
                }
            }

            var entries = ReadEntries(logger.FileName);
            Assert.Equal(
                new[] { "Begin Monatsabschluss", "Begin Konto 1000", "Saldo 12", "End Konto 1000", "End Monatsabschluss" },
                entries.Select(x => x.GetProperty(LogEntry.Message).GetString()));
            // Trace ids link the entries. The outer Begin has no parent, and the inner Begin's
            // parent is the outer id. Entries inside the scope carry the inner id, and the inner
            // End again names the outer as parent. Only the outer End is checked for an Elapsed
            // value.
            var outerId = entries[0].GetProperty(LogEntry.TraceId).GetString();
            var innerId = entries[1].GetProperty(LogEntry.TraceId).GetString();
            Assert.False(entries[0].TryGetProperty(LogEntry.ParentTraceId, out _));
            Assert.Equal(outerId, entries[1].GetProperty(LogEntry.ParentTraceId).GetString());
            Assert.Equal(innerId, entries[2].GetProperty(LogEntry.TraceId).GetString());
            Assert.Equal(outerId, entries[3].GetProperty(LogEntry.ParentTraceId).GetString());
            Assert.True(entries[4].TryGetProperty("Elapsed", out _));
            Assert.Same(logger, melLogger);
        }
    }
}
