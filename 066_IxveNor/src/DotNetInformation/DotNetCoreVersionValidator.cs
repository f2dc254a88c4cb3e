using System;
using System.Collections.Generic;
using System.Linq;

namespace IxveNor.DotNetInformation
{
    public static class DotNetCoreVersionValidator
    {
        public static bool HasMinVersion(string runtimeName, Version minVersion, bool is64bit)
        {
            // Requesting a 64-bit runtime on a 32-bit operating system always fails.
            if (is64bit)
            {
                if (!Environment.Is64BitOperatingSystem)
                {
                    return false;
                }
            }

            var dotNetExeFileInfo = DotNetCoreExecutable.GetDotNetExeFileOrNull(is64bit);
            // A missing tool means no runtime is installed for this bitness.
            if (dotNetExeFileInfo == null || !dotNetExeFileInfo.Exists)
            {
                return false;
            }

            var availableVersions = DotNetCoreVersionReader.ReadRuntimeVersions(dotNetExeFileInfo, runtimeName);
            return HasMinVersionInMajorVersion(availableVersions, minVersion);
        }

        // .NET Core has incompatible changes only in Major Versions, so it is ok to return true if any
        // version in the same major version as the given parameter is available
        public static bool HasMinVersionInMajorVersion(IEnumerable<Version> availableVersions, Version minVersion)
        {
            // With no matching versions, Any returns false. For example, for a minimum of 2.1.0,
            // the versions 2.2.5 and 3.0.0 give true only because of 2.2.5.
            return availableVersions.Where(version => version.Major == minVersion.Major).Any(version => version >= minVersion);
        }
    }
}
