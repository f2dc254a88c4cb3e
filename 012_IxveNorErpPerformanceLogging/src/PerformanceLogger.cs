/*
 * Gives the whole process one shared logger, created when Instance is first read.
 */
using IxveNor.Logging;
using System;

// ReSharper disable once CheckNamespace
namespace IxveNor.Erp.PerformanceLogging
{
    public static class PerformanceLogger
    {
        public static ILogger Instance => _instance.Value;

        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first reads get one instance.
        /// </summary>
        private static readonly Lazy<ILogger> _instance = new Lazy<ILogger>(() =>
        {
            return new DebugLogger();
        });
    }
}
