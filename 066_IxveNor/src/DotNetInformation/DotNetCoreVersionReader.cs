/*
 * Runs dotnet with --list-runtimes and turns its output lines into Version objects for one runtime
 * name. ReadRuntimeVersions passes the process output to ParseRuntimeVersions. That method matches
 * each non-blank line against a pattern built from the name, parses the captured text, and sets
 * negative parts to zero through FixVersion. Lines that don't match or don't parse are dropped.
 */
using IxveNor.DotNetValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace IxveNor.DotNetInformation
{
    public static class DotNetCoreVersionReader
    {
        // Run and parse the output of "dotnet --list-runtimes". 
        // Sample output:
        //                Microsoft.AspNetCore.All 2.0.1 [C:\Program Files\dotnet\shared\Microsoft.AspNetCore.All]
        //                Microsoft.NETCore.App 2.1.0 [C:\Program Files\dotnet\shared\Microsoft.NETCore.App]
        public static IEnumerable<Version> ReadRuntimeVersions(FileInfo dotNetFile, string runtimeName)
        {
            var outputs = ProcessExecuter.RunProcess(dotNetFile, "--list-runtimes");
            return ParseRuntimeVersions(outputs, runtimeName);
        }

        public static IEnumerable<Version> ParseRuntimeVersions(IEnumerable<string> lines, string runtimeName)
        {
            // Regex to match, e.g. "^Microsoft\.AspNetCore\.All\s(?<version>.*?)\s"
            string runtimeNameEscaped = runtimeName.Replace(".", @"\.");
            string versionGroupName = "version";
            // With runtimeName Microsoft.NETCore.App, the line "Microsoft.NETCore.App 2.1.0 [...]"
            // captures 2.1.0, because the lazy group stops at the first whitespace after the
            // version.
            string pattern = @"^" + runtimeNameEscaped + @"\s(?<" + versionGroupName + ">.*?)\\s";

            // The query is deferred, so the matching runs again each time the result is
            // enumerated.
            var rawVersions = from output in (from output in lines where !string.IsNullOrWhiteSpace(output) select output)
                              let match = Regex.Match(output, pattern, RegexOptions.IgnoreCase)
                              where match.Success
                              select TryParseVersion(match.Groups[versionGroupName].Value) into version
                              where version != null
                              select version;
            return rawVersions;
        }

        private static Version TryParseVersion(string versionString)
        {
            if (Version.TryParse(versionString, out Version version))
            {
                return FixVersion(version);
            }
            else
            {
                return null;
            }
        }

        // Fix a version object and ensure no value is less than 0
        public static Version FixVersion(Version version)
        {
            return new Version(Math.Max(0, version.Major), Math.Max(0, version.Minor), Math.Max(0, version.Build), Math.Max(0, version.Revision));
        }
    }
}
