/*
 * Checks how installed runtime versions are read and judged. The first test parses lines of the
 * dotnet runtime listing and applies the per-major minimum check. The second runs this machine's
 * dotnet, then points ProgramW6432 at a temp folder for HasMinVersion, and in finally restores the
 * variable and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IxveNor.DotNetInformation;
using Xunit;

namespace IxveNor.Tests.DotNetInformation
{
    public class DotNetInformationTests
    {
        /// <summary>
        /// Takes the first PATH folder that holds a file named dotnet; First throws
        /// InvalidOperationException when none does.
        /// </summary>
        private static string FindDotNet() =>
            Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator)
                .Select(folder => Path.Combine(folder, "dotnet"))
                .First(File.Exists);

        [Fact]
        public void ParseRuntimeVersionsOfListRuntimesOutput()
        {
            var lines = new[]
            {
                @"Microsoft.AspNetCore.All 2.0.1 [C:\Program Files\dotnet\shared\Microsoft.AspNetCore.All]",
                @"Microsoft.NETCore.App 2.1 [C:\Program Files\dotnet\shared\Microsoft.NETCore.App]",
                @"microsoft.netcore.app 3.1.5 [C:\Program Files\dotnet\shared\Microsoft.NETCore.App]",
                @"Microsoft.NETCore.App 9.0.0-preview.1 [C:\Program Files\dotnet\shared\Microsoft.NETCore.App]",
                "",
                null,
            };

            // Only lines naming the runtime count, and the name is compared without case. The
            // AspNetCore line, the preview version and the empty and null lines are dropped, and
            // "2.1" comes back as 2.1.0.0.
            var versions = DotNetCoreVersionReader.ParseRuntimeVersions(lines, "Microsoft.NETCore.App").ToList();

            Assert.Equal(new[] { new Version(2, 1, 0, 0), new Version(3, 1, 5, 0) }, versions);
            // 3.1 passes because 3.1.5 is in major 3 and not below it. 2.2 fails because major 2
            // only has 2.1, and the higher 3.1.5 does not count for that major.
            Assert.True(DotNetCoreVersionValidator.HasMinVersionInMajorVersion(versions, new Version(3, 1)));
            Assert.False(DotNetCoreVersionValidator.HasMinVersionInMajorVersion(versions, new Version(2, 2)));
        }

        [Fact]
        public void ReadsRuntimesOfThisMachinesDotNetAndChecksMinVersion()
        {
            var dotnet = new FileInfo(FindDotNet());
            var versions = DotNetCoreVersionReader.ReadRuntimeVersions(dotnet, "Microsoft.NETCore.App").ToList();
            Assert.NotEmpty(versions);
            var major = versions.Max().Major;

            // HasMinVersion looks for <ProgramW6432>\dotnet\dotnet.exe: point it at a temp folder.
            var programFiles = Path.Combine(Path.GetTempPath(), "ixvenor-programfiles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(programFiles, "dotnet"));
            var previous = Environment.GetEnvironmentVariable("ProgramW6432");
            try
            {
                Environment.SetEnvironmentVariable("ProgramW6432", programFiles);
                // While the dotnet folder is still empty, no dotnet.exe is found, so even the
                // installed major is rejected.
                Assert.False(DotNetCoreVersionValidator.HasMinVersion("Microsoft.NETCore.App", new Version(major, 0), true));

                // A symbolic link named dotnet.exe points at the real dotnet. After that, major.0
                // is expected to pass, since the highest runtime found is at least that, and
                // major+1.0 is expected to fail.
                Process.Start("ln", $"-s \"{dotnet.FullName}\" \"{Path.Combine(programFiles, "dotnet", "dotnet.exe")}\"").WaitForExit();
                Assert.True(DotNetCoreVersionValidator.HasMinVersion("Microsoft.NETCore.App", new Version(major, 0), true));
                Assert.False(DotNetCoreVersionValidator.HasMinVersion("Microsoft.NETCore.App", new Version(major + 1, 0), true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ProgramW6432", previous);
                Directory.Delete(programFiles, true);
            }
        }
    }
}
