/*
 * Parses INI-style lines into per-logger configurations. A bracketed line opens a section. Later
 * key=value lines set the matching public property of that section's configuration by reflection,
 * after converting the text to the property's type. Each new section starts as a copy of the
 * default configuration, which is stored first under its own name. Unknown keys, unsupported types
 * and failing setters are ignored without error.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace IxveNor.Logging.Configuration
{
    public class LogIniReader : ILogIniReader
    {
        public LogIniReader(ILinesReader linesReader)
        {
            LinesReader = linesReader;
        }

        private ILinesReader LinesReader { get; }

        public LoggerConfigurationDictionary ReadLoggerConfigurationDictionary(LoggerConfiguration defaultConfiguration)
        {
            var loggerConfigurations = new LoggerConfigurationDictionary();
            // Stored first so that a section named like the default, in any case, edits this same
            // object through GetOrCreateConfiguration, and so the result holds a base entry even
            // for an empty file.
            loggerConfigurations.Add(defaultConfiguration);

            var lines = LinesReader.ReadLines();
            // Null until the first header, so key lines above any section are dropped.
            LoggerConfiguration currentConfiguration = null;

            foreach (var line in lines)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;

                var loggerName = GetLoggerNameFromLine(line);
                if (!string.IsNullOrWhiteSpace(loggerName))
                {
                    // A repeated header reuses the existing entry, so keys from both sections
                    // accumulate on one object.
                    currentConfiguration =
                        loggerConfigurations.GetOrCreateConfiguration(
                            loggerName,
                            defaultConfiguration.Copy);

                    continue;
                }

                if (currentConfiguration != null && GetKeyValueFromLine(line, out var key, out var value))
                {
                    TrySetProperty(currentConfiguration, key, value);
                }
            }

            return loggerConfigurations;
        }

        private string GetLoggerNameFromLine(string line)
        {
            // Any line containing a bracketed part counts as a header, e.g. '[Db]' yields 'Db'.
            const string loggerNamePattern = @"^.*\[(.+)\].*$";

            var match = Regex.Match(line, loggerNamePattern);

            if (match.Success)
            {
                return match.Groups[1].Value;
            }

            return null;
        }

        private bool GetKeyValueFromLine(string line, out string key, out string value)
        {
            // Splits at the first '=' only, so 'FilePath=C:\a=b' gives key 'FilePath' and value
            // 'C:\a=b'.
            var split = line.Split(new[] { '=' }, 2);

            if (split.Length == 2)
            {
                key = split[0].Trim();
                value = split[1].Trim();
                return true;
            }

            key = null;
            value = null;
            return false;
        }

        private void TrySetProperty(
            LoggerConfiguration currentLoggerConfiguration,
            string key,
            string value)
        {
            try
            {
                // Lookup ignores case, so 'level=warn' reaches Level; a key naming no public
                // instance property changes nothing.
                var propertyInfo = currentLoggerConfiguration
                    .GetType()
                    .GetProperty(
                        key,
                        BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);

                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(
                        currentLoggerConfiguration,
                        ParseToType(propertyInfo.PropertyType, value));
                }
            }
            catch
            {
                // Ignoring errors.
            }
        }

        private static object ParseToType(Type type, string value)
        {
            if (type == typeof(string))
            {
                return value;
            }

            if (type == typeof(bool) || type == typeof(bool?))
            {
                if (bool.TryParse(value, out var boolean))
                {
                    return boolean;
                }

                // Text that bool.TryParse rejects is true only for 'on' in any case or exactly
                // '1', so 'yes' gives false.
                return string.Equals(value, "on", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "1");
            }

            if (type == typeof(int))
            {
                // Non-numeric text leaves result at 0, which is then stored.
                int.TryParse(value, out var result);
                return result;
            }

            if (type == typeof(LogLevel) || type == typeof(LogLevel?))
            {
                // Unknown level names give null, leaving Level unset for the manager's defaults to
                // fill.
                return ParseLogLevel(value);
            }

            throw new ArgumentException(type.FullName);
        }

        public static LogLevel? ParseLogLevel(string value)
        {
            // Enum.TryParse also accepts numeric text, so '2' gives Info.
            if (System.Enum.TryParse<LogLevel>(value, ignoreCase: true, out var logLevel))
            {
                return logLevel;
            }

            return null;
        }
    }
}
