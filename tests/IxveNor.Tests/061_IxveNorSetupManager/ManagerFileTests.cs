/*
 * Round-trips setup data through the XML and INI managers and checks how the setup logger splits
 * messages between the shown protocol and the kept user protocol. Every test instance gets its own
 * random folder under the temp path, created in the constructor and deleted recursively in
 * Dispose; only the INI test writes into it. Each manager is given NullLogger, so its log output
 * is discarded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IniParser.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using Xunit;

namespace IxveNor.Tests.Setup.Manager
{
    public class ManagerFileTests : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ManagerFileTests() => Directory.CreateDirectory(directory);

        public void Dispose() => Directory.Delete(directory, true);

        [Fact]
        public void XmlManagerWritesAndReadsTheInstallationInformation()
        {
            var manager = new XmlManager(NullLogger.Instance);
            var information = new InstallationInformation
            {
                InstallationspathAsString = @"C:\IxveNor\",
                InstanceNumber = "2",
                VersionString = "24.1.3.1200",
                Packages = new List<PackageInfo>
                {
                    new PackageInfo
                    {
                        Id = "Finanz",
                        VersionString = "24.1.3.1200",
                        IsInstalled = true,
                        InstalledFiles = new List<InstalledFile> { new InstalledFile { PathType = InstalledFilePathType.Installation, InternPath = @"bin\Finanz.exe", FileHash = "ab12" } },
                        CreatedRegistryEntries = new List<RegistryValue> { new RegistryValue { Root = "HKLM", Key = @"SOFTWARE\IxveNor", Name = "Pfad", Value = @"C:\IxveNor" } }
                    }
                }
            };

            InstallationInformation read;
            // The stream is read back directly without rewinding, so the test relies on
            // SerialzeToStream returning it ready to read from the start.
            using (var stream = manager.SerialzeToStream(information))
            {
                read = manager.DeserialzeFromStream<InstallationInformation>(stream);
            }

            // The trailing backslash given in InstallationspathAsString is gone from the
            // normalized path: "C:\IxveNor\" reads back as "C:\IxveNor".
            Assert.Equal(@"C:\IxveNor", read.Installationspath.NormalizedPath);
            Assert.Equal("2", read.InstanceNumber);
            var package = read.Packages.Single();
            Assert.True(package.IsInstalled);
            // Version is expected to be parsed from VersionString, so "24.1.3.1200" gives
            // 24.1.3.1200.
            Assert.Equal(new Version(24, 1, 3, 1200), package.Version);
            Assert.Equal(InstalledFilePathType.Installation, package.InstalledFiles.Single().PathType);
            Assert.Equal("ab12", package.InstalledFiles.Single().FileHash);
            Assert.Equal("Pfad", package.CreatedRegistryEntries.Single().Name);
            // Two bytes that are not XML must yield null rather than an exception.
            Assert.Null(manager.DeserialzeFromStream<InstallationInformation>(new MemoryStream(new byte[] { 1, 2 })));
        }

        [Fact]
        public async System.Threading.Tasks.Task IniFileManagerWritesAndReadsIniFiles()
        {
            var manager = new IniFileManager(NullLogger.Instance);
            IComparablePath path = new ComparablePath(Path.Combine(directory, "IxveNor_Setup_DE.ini"));
            var data = new IniData();
            data.Sections.AddSection("Allgemein");
            data["Allgemein"]["Installationspfad"] = @"D:\IxveNor";

            // Write takes a map of target paths to INI contents and reports success as a bool.
            Assert.True(await manager.Write(new Dictionary<IComparablePath, IniData> { [path] = data }));
            var read = await manager.Read(path);

            Assert.Equal(@"D:\IxveNor", read["Allgemein"]["Installationspfad"]);
            // A missing file reads as null.
            Assert.Null(manager.ReadSync(new ComparablePath(Path.Combine(directory, "fehlt.ini"))));
            // The folder "fehlt" does not exist, and Write must report false: here it neither
            // creates the folder nor throws.
            Assert.False(await manager.Write(new Dictionary<IComparablePath, IniData> { [new ComparablePath(Path.Combine(directory, "fehlt", "a.ini"))] = data }));
        }

        private class TestLogger : SetupLogger
        {
            /// <summary>
            /// Passes an empty path as the logging directory; the override below returns
            /// NullLogger, so whatever the base logs through it is discarded.
            /// </summary>
            public TestLogger() : base(new ComparablePath()) { }

            protected override ILogger CreateLogger(IComparablePath loggingDirectory) => NullLogger.Instance;
        }

        [Fact]
        public void UserProtocollKeepsMessagesAndFormatsErrors()
        {
            var logger = new TestLogger();
            var shown = new List<string>();
            // The callback gets the message delegate and evaluates it at the moment the message is
            // added.
            logger.SetAddProtocoll(message => shown.Add(message()));

            logger.LogProtocoll(() => "Kopiere Dateien");
            logger.LogProtocoll(() => "Abschluss", true);
            logger.LogProtocoll(() => "Kopieren", new IOException("gesperrt"));

            // Only the plain message reaches the callback; the one flagged true and the error do
            // not, yet all three land in the user protocol.
            Assert.Equal(new[] { "Kopiere Dateien" }, shown);
            // Errors are formatted as "FEHLER: {message}. Fehlertext: {exception message}.", so
            // "Kopieren" with "gesperrt" gives the third entry.
            Assert.Equal(new[] { "Kopiere Dateien", "Abschluss", "FEHLER: Kopieren. Fehlertext: gesperrt." },
                logger.GetUserProtocoll().Select(x => x()));
        }
    }
}
