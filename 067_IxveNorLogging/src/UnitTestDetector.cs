/*
 * Reports whether any loaded assembly's name starts, ignoring case, with one of the listed test
 * framework prefixes.
 */
using System;
using System.Linq;

namespace IxveNor.Logging
{
    /// <summary>
    /// Tells whether a unit test framework is loaded into the current process.
    /// </summary>
    public static class UnitTestDetector
    {
        private static readonly string[] TestAssemblyPrefixes =
        {
            "xunit",
            "nunit.framework",
            "Microsoft.VisualStudio.TestPlatform",
            "Microsoft.VisualStudio.QualityTools.UnitTestFramework",
        };

        /// <summary>
        /// Evaluated on the first read and then cached, so assemblies loaded later do not change
        /// the answer.
        /// </summary>
        private static readonly Lazy<bool> _isInUnitTest = new Lazy<bool>(() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Select(x => x.GetName().Name)
                .Any(name => TestAssemblyPrefixes.Any(prefix => name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))));

        public static bool IsInUnitTest => _isInUnitTest.Value;
    }
}
