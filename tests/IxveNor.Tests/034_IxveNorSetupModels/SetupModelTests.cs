/*
 * Tests the setup model types in memory, with no files or pipes involved. The tests cover
 * resolving installed files against base paths, parsing versions with fallbacks, copying an
 * external product, recognising an internal setup and parsing the standard XML version. Each test
 * builds its objects directly and asserts the values that the properties and methods derive from
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using Xunit;

namespace IxveNor.Tests.Setup.Models
{
    public class SetupModelTests
    {
        [Fact]
        public void PackageInfoResolvesInstalledFilesAgainstItsBasePaths()
        {
            // There is one file per path type: an installation-relative and an AppData-relative
            // path are joined with their base path, while an absolute path is kept as it stands.
            var package = new PackageInfo
            {
                Id = "Finanz",
                InstalledFiles = new List<InstalledFile>
                {
                    new InstalledFile { PathType = InstalledFilePathType.Installation, InternPath = @"bin\Finanz.exe" },
                    new InstalledFile { PathType = InstalledFilePathType.AppData, InternPath = @"Daten\finanz.ini" },
                    new InstalledFile { PathType = InstalledFilePathType.AbsoluterPfad, InternPath = @"C:\Windows\fin.dll" }
                }
            };
            // Before any base path is set, the full path of the installation file is just its
            // relative InternPath.
            Assert.Equal(@"bin\Finanz.exe", package.InstalledFilesFullPath.First().NormalizedPath);

            package.SetInstallationpaths(new ComparablePath(@"C:\IxveNor"), new ComparablePath(@"D:\AppData\IxveNor"));

            // Each relative path is combined with its own base, for example bin\Finanz.exe under
            // the installation base and Daten\finanz.ini under the AppData base, while
            // C:\Windows\fin.dll passes through unchanged.
            Assert.Equal(new[] { @"C:\IxveNor\bin\Finanz.exe", @"D:\AppData\IxveNor\Daten\finanz.ini", @"C:\Windows\fin.dll" },
                package.InstalledFilesFullPath.Select(x => x.NormalizedPath));
            // The lookup ignores case: an all lower-case folder with an upper-case file name still
            // finds the AppData entry, and it returns the very instance held in InstalledFiles.
            Assert.Same(package.InstalledFiles[1], package.GetFileInfoForFullPath(new ComparablePath(@"d:\appdata\ixvenor\daten\FINANZ.INI")));
            // A path that matches no resolved file gives null rather than throwing.
            Assert.Null(package.GetFileInfoForFullPath(new ComparablePath(@"C:\IxveNor\finanz.ini")));

            package.SetInstallationpaths(null, null);
            // With null base paths, an installation-relative file has no full path at all, which
            // differs from the state before SetInstallationpaths was first called.
            Assert.Null(package.InstalledFilesFullPath.First());
        }

        [Fact]
        public void PackageSettingsVersionsAndVisibility()
        {
            // VersionString parses as a four-part version, and InternVersionString parses as a
            // two-part one.
            var settings = new PackageSettings { VersionString = "24.1.3.1200", InternVersionString = "5.2" };
            Assert.Equal(new Version(24, 1, 3, 1200), settings.Version(new Version(1, 0)));
            Assert.Equal(new Version(5, 2), settings.InternVersion);
            // The argument to Version is the fallback: it is returned when VersionString is
            // missing or not parseable, as "neu" shows, whereas InternVersion has no fallback and
            // gives null.
            Assert.Equal(new Version(1, 0), new PackageSettings().Version(new Version(1, 0)));
            Assert.Equal(new Version(1, 0), new PackageSettings { VersionString = "neu" }.Version(new Version(1, 0)));
            Assert.Null(new PackageSettings { InternVersionString = "x" }.InternVersion);

            // Without a Configuration, and also with an empty VisibleInProductsList, the condition
            // comes back as the string "false"; a non-empty condition is returned unchanged.
            Assert.Equal("false", settings.GetVisibleInProductsList());
            settings.Configuration = new PackageConfiguration { VisibleInProductsList = "" };
            Assert.Equal("false", settings.GetVisibleInProductsList());
            settings.Configuration.VisibleInProductsList = "$server$ == True";
            Assert.Equal("$server$ == True", settings.GetVisibleInProductsList());
        }

        [Fact]
        public void ExternProductCopyKeepsItsSetupActions()
        {
            var check = new IxveNor.Setup.Models.XML.Functions.ExecuteCheck { Parameter = "/pruefe" };
            var product = new ExternProduct { Name = "Runtime", ExecuteCheck = { check } };

            // Copy keeps ExecuteCheck entries by reference, so the single check in the copy is the
            // original object.
            var copy = product.Copy();

            Assert.Equal("Runtime", copy.Name);
            Assert.Same(check, Assert.Single(copy.ExecuteCheck));
        }

        [Fact]
        public void InstallationInformationInternSetupAndStandardXmlVersion()
        {
            // A setup counts as internal only once some package Id carries the INTERN suffix, as
            // FinanzINTERN does; a package without an Id does not break the check.
            var information = new InstallationInformation { StandardXmlVersionString = "12" };
            Assert.False(information.IsInternSetup());
            information.Packages = new List<PackageInfo> { new PackageInfo { Id = "Finanz" }, new PackageInfo() };
            Assert.False(information.IsInternSetup());
            information.Packages.Add(new PackageInfo { Id = "FinanzINTERN" });
            Assert.True(information.IsInternSetup());

            // The standard XML version parses as an integer; a non-numeric string such as v12 or a
            // missing one yields 0.
            Assert.Equal(12, information.GetStandardXmlVersion());
            Assert.Equal(0, new InstallationInformation { StandardXmlVersionString = "v12" }.GetStandardXmlVersion());
            Assert.Equal(0, new InstallationInformation().GetStandardXmlVersion());

            // Assigning the path as a string drops the trailing backslash in its normalized form.
            information.InstallationspathAsString = @"C:\IxveNor\";
            Assert.Equal(@"C:\IxveNor", information.Installationspath.NormalizedPath);
        }
    }
}
