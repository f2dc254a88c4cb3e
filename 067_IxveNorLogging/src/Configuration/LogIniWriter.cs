/*
 * Turns the configuration dictionary back into INI lines and passes them to the lines writer in
 * one call. Sections are sorted by logger name ignoring case, with the base entry moved to the
 * front. Each section lists only the properties whose value differs from the base configuration,
 * followed by a blank line. Each TryAddLine overload decides for its type what counts as
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxveNor.Logging.Configuration
{
    public class LogIniWriter : ILogIniWriter
    {
        public LogIniWriter(ILinesWriter linesWriter)
        {
            LinesWriter = linesWriter;
        }

        private ILinesWriter LinesWriter { get; }

        public void Write(LoggerConfigurationDictionary dictionary, LoggerConfiguration baseConfig)
        {
            var lines = new List<string>();

            foreach (var logger in DefinedOrder(dictionary.Values, baseConfig))
            {
                Write(logger, baseConfig, lines);
            }

            LinesWriter.WriteLines(lines);
        }

        private static IEnumerable<LoggerConfiguration> DefinedOrder(IEnumerable<LoggerConfiguration> input, LoggerConfiguration baseConfig)
        {
            var list = input.OrderBy(x => x.LoggerName, StringComparer.OrdinalIgnoreCase).ToList();

            // Index 0 needs no move, and -1 (no base entry) keeps the plain sorted order.
            var baseConfigIndex = list.FindIndex(x => x.LoggerName == baseConfig.LoggerName);
            if (baseConfigIndex > 0)
            {
                var baseLogger = list[baseConfigIndex];
                list.RemoveAt(baseConfigIndex);
                return Enumerable.Repeat(baseLogger, 1).Concat(list);
            }
            else
            {
                return list;
            }
        }

        private void Write(
            LoggerConfiguration config,
            LoggerConfiguration baseConfig,
            ICollection<string> lines)
        {
            // The header is written even when no property differs, so the reader recreates the
            // entry.
            lines.Add($"[{config.LoggerName}]");

            TryAddLine(lines, nameof(config.FileName), config.FileName, baseConfig.FileName);
            TryAddLine(lines, nameof(config.FilePath), config.FilePath, baseConfig.FilePath);
            TryAddLine(lines, nameof(config.Level), config.Level, baseConfig.Level);
            TryAddLine(lines, nameof(config.MaximalArchiveFileCount), config.MaximalArchiveFileCount, baseConfig.MaximalArchiveFileCount);
            TryAddLine(lines, nameof(config.MaximalFileSize), config.MaximalFileSize, baseConfig.MaximalFileSize);
            TryAddLine(lines, nameof(config.Trace), config.Trace, baseConfig.Trace);

            lines.Add(string.Empty);
        }

        private void TryAddLine(ICollection<string> lines, string propertyName, string value, string defaultValue)
        {
            // Blank values and values equal to the default, compared case-sensitively, are
            // omitted.
            if (string.IsNullOrWhiteSpace(value)) return;
            if (value == defaultValue) return;

            lines.Add($"{propertyName}={value}");
        }

        private void TryAddLine(ICollection<string> lines, string propertyName, int value, int defaultValue)
        {
            // With the default 10485760, MaximalFileSize 10485760 is skipped while 5000 writes
            // 'MaximalFileSize=5000'.
            if (value == defaultValue) return;

            lines.Add($"{propertyName}={value}");
        }

        private void TryAddLine(ICollection<string> lines, string propertyName, bool? value, bool? defaultValue)
        {
            // Null counts as false on both sides, so Trace null against false writes nothing,
            // while true against null writes 'Trace=True', which bool.TryParse reads back.
            var actualValue = value.HasValue && value.Value;
            var actualDefault = defaultValue.HasValue && defaultValue.Value;

            if (actualValue == actualDefault) return;

            lines.Add($"{propertyName}={actualValue}");
        }

        private void TryAddLine<T>(
            ICollection<string> lines,
            string propertyName, T? value, T? defaultValue) where T : struct, System.Enum
        {
            // A null level is never written; a set level is written by name, e.g. 'Level=Warn',
            // when the default is null or different.
            if (!value.HasValue) return;

            if (defaultValue.HasValue && EqualityComparer<T>.Default.Equals(value.Value, defaultValue.Value)) return;

            lines.Add($"{propertyName}={value.Value}");
        }
    }
}
