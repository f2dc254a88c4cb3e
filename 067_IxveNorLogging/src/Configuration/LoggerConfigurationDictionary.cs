/*
 * Stores configurations keyed by logger name with case-insensitive ordinal comparison, so 'App'
 * and 'app' address one entry.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.Logging.Configuration
{
    public class LoggerConfigurationDictionary
    {
        private Dictionary<string, LoggerConfiguration> Items { get; } =
            new(StringComparer.OrdinalIgnoreCase);

        public LoggerConfiguration GetOrCreateConfiguration(string loggerName, Func<string, LoggerConfiguration> factory)
        {
            // The factory runs only for a missing name, and its result is stored under the name as
            // passed.
            if (!Items.TryGetValue(loggerName, out var value))
            {
                value = factory(loggerName);
                Items.Add(loggerName, value);
            }

            return value;
        }

        public bool TryGetValue(string loggerName, out LoggerConfiguration configuration)
        {
            return Items.TryGetValue(loggerName, out configuration);
        }

        public void Remove(string loggerName)
        {
            Items.Remove(loggerName);
        }

        public void Add(LoggerConfiguration loggerConfiguration)
        {
            // Keyed by the configuration's own LoggerName; a name already present in any case
            // makes Dictionary.Add throw.
            Items.Add(loggerConfiguration.LoggerName, loggerConfiguration);
        }

        public LoggerConfiguration Get(string loggerName)
        {
            // Throws KeyNotFoundException for an unknown name, unlike TryGetValue.
            return Items[loggerName];
        }

        public IReadOnlyCollection<LoggerConfiguration> Values => Items.Values;
    }
}
