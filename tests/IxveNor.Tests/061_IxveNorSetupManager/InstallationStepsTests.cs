/*
 * Drives the setup managers against real files, the current user's registry and a loopback HTTP
 * server, then checks the state each step leaves behind. xUnit builds a new class instance per
 * test and calls Dispose afterwards, so every test gets a fresh SetupManagers from the field.
 * Paths come from its PathOf and registry values go under its RegistryKey. The backup test saves
 * state before changing it and then restores it. The functions test builds a runtime configuration
 * before creating the manager that executes the functions, and the server test starts its listener
 * before the manager sends its request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Functions;
using Xunit;

namespace IxveNor.Tests.Setup.Manager
{
    public class InstallationStepsTests : IDisposable
    {
        private readonly SetupManagers managers = new SetupManagers();

        public void Dispose() => managers.Dispose();

        [Fact]
        public async Task BackupManagerRestoresAFileAndARegistryValue()
        {
            var file = managers.PathOf("Programm", "Einstellungen.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "vorher");
            // Three value kinds are covered: a string (SZ), a number (DWORD, written as the text
            // "7") and a string list (MULTI_SZ, written as "a|b"); after the restore they must
            // read back as "vorher", the int 7 and the array {"a", "b"}.
            var value = new RegistryValue { Root = "HKCU", Key = managers.RegistryKey, Name = "Modus", Type = "SZ" };
            await managers.RegistryManager.WriteKey(value.Root, value.Key, value.Name, value.Type, "vorher");
            var number = new RegistryValue { Root = "HKCU", Key = managers.RegistryKey, Name = "Anzahl", Type = "DWORD" };
            await managers.RegistryManager.WriteKey(number.Root, number.Key, number.Name, number.Type, "7");
            var lines = new RegistryValue { Root = "HKCU", Key = managers.RegistryKey, Name = "Zeilen", Type = "MULTI_SZ" };
            await managers.RegistryManager.WriteKey(lines.Root, lines.Key, lines.Name, lines.Type, "a|b");

            // The backup must be taken before anything changes; both calls file their entries
            // under the same name, "Finanz", and must report success.
            Assert.True(await managers.BackupManager.BackupFiles("Finanz", new List<IComparablePath> { new ComparablePath(file) }));
            Assert.True(await managers.BackupManager.SaveRegistryEntries("Finanz", new[] { value, number, lines }));
            // Every saved item is changed here, so the restore assertions can only pass if the old
            // values come back.
            File.WriteAllText(file, "nachher");
            await managers.RegistryManager.WriteKey(value.Root, value.Key, value.Name, value.Type, "nachher");
            await managers.RegistryManager.WriteKey(number.Root, number.Key, number.Name, number.Type, "8");
            await managers.RegistryManager.WriteKey(lines.Root, lines.Key, lines.Name, lines.Type, "c");

            Assert.True(await managers.BackupManager.RestoreStateBeforeInstallation());

            Assert.Equal("vorher", File.ReadAllText(file));
            Assert.Equal("vorher", managers.RegistryManager.GetKeyValue(RegistryHive.CurrentUser, value.Key, value.Name, string.Empty));
            Assert.Equal(7, managers.RegistryManager.GetKeyValue(RegistryHive.CurrentUser, number.Key, number.Name, 0));
            Assert.Equal(new[] { "a", "b" }, managers.RegistryManager.GetKeyValue(RegistryHive.CurrentUser, lines.Key, lines.Name, new string[0]));
        }

        /// <summary>
        /// A folder put off for deletion at the installation end is taken off again when a file is
        /// installed below it, also three levels down.
        /// </summary>
        [Fact]
        public async Task BackupManagerKeepsAPutOffFolderThatAnInstalledFileLiesIn()
        {
            var folder = managers.PathOf("Programm", "Alt");
            var file = Path.Combine(folder, "Module", "bin", "Finanz.dll");
            // Creates Alt\Module\bin, so the file sits three folder levels below the put-off
            // folder.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "dll");
            managers.BackupManager.AddDirectoryToDeleteAtInstallationEnd(new ComparablePath(folder));

            // Called after the folder was put off; the assertion below expects the file, and with
            // it the folder, to survive the end-of-installation cleanup.
            managers.BackupManager.RemoveFileFromDeletionAtEnd(new ComparablePath(file));
            Assert.True(await managers.BackupManager.TryDeleteSkippedFilesAndDirectories());

            Assert.True(File.Exists(file));
        }

        [Fact]
        public async Task FunctionsManagerDeletesAFileAndADirectoryAtInstallation()
        {
            var programDirectory = managers.PathOf("Programm");
            // Alt holds a subfolder with a file, so DeleteDirectory has to remove a non-empty tree
            // for the folder assertion to pass.
            Directory.CreateDirectory(Path.Combine(programDirectory, "Alt", "Unter"));
            File.WriteAllText(Path.Combine(programDirectory, "Alt", "Unter", "a.dll"), "a");
            File.WriteAllText(Path.Combine(programDirectory, "veraltet.txt"), "b");
            // No function names bleibt.txt and it must survive, showing that only the named
            // entries are deleted.
            File.WriteAllText(Path.Combine(programDirectory, "bleibt.txt"), "c");
            var configuration = managers.CreateSetupRuntimeConfiguration(new InstallerSetup
            {
                RegistryKeyName = managers.RegistryKeyName,
                VersionString = "24.1.0.0",
                LanguageSettings = new LanguageSettings { Kuerzel = "D" }
            });
            // This gives the configuration its installation path; the assertions expect
            // $SetupStandardInstallationPath$ in both functions to resolve to programDirectory.
            configuration.SetUpdateInstallation(new InstallationInformation { InstallationspathAsString = programDirectory, IsServerInstallation = true, Packages = new List<PackageInfo>() });
            var functions = new List<SetupFunction>
            {
                new DeleteFile { Name = SetupFunktionen.DeleteFile, Path = new ComparablePath("$SetupStandardInstallationPath$"), FileName = new ComparablePath("veraltet.txt", true), ExecuteAtInstallation = true },
                new DeleteDirectory { Name = SetupFunktionen.DeleteDirectory, Path = new ComparablePath("$SetupStandardInstallationPath$"), DirectoryName = "Alt", ExecuteAtInstallation = true }
            };

            // The variable list is empty, so the placeholders must resolve without any passed
            // variables.
            Assert.True(await managers.CreateFunctionsManager(configuration).ExecuteFunctions(functions, new List<Variable>()));

            Assert.False(File.Exists(Path.Combine(programDirectory, "veraltet.txt")));
            Assert.False(Directory.Exists(Path.Combine(programDirectory, "Alt")));
            Assert.True(File.Exists(Path.Combine(programDirectory, "bleibt.txt")));
        }

        [Fact]
        public async Task ServerManagerReadsTheVersionFromTheServersInfoRoute()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so HttpListener can take the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var url = $"http://localhost:{port}/";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                // Answers exactly one request: the info route gets a name and productVersion, and
                // any other path gets an empty JSON object.
                var answer = Task.Run(async () =>
                {
                    var context = await server.GetContextAsync();
                    var body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/api/info" ? "{\"name\":\"Server\",\"productVersion\":\"24.1 Build 1200\"}" : "{}");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                var loginFile = managers.PathOf("Anmeldung.json");
                // The login file maps the program name "Finanz" to the server URL, which the
                // manager looks up for the requested program.
                File.WriteAllText(loginFile, "{\"Finanz\":{\"ApplicationServerUrl\":\"" + url + "\"}}");
                var serverManager = new ServerManager(managers.FileSystemManager, new HttpManager(managers.Logger), managers.Logger);

                // The product version "24.1 Build 1200" is expected to come back as Version
                // 24.1.1200, with the build number in the third place.
                Assert.Equal(new Version(24, 1, 1200), await serverManager.GetServerVersion(new ComparablePath(loginFile), "Finanz"));
                // Waits for the handler, so the single request is finished and any exception
                // thrown inside it surfaces in the test.
                await answer;
                // A program the login file does not name has no server.
                Assert.Null(await serverManager.GetServerVersion(new ComparablePath(loginFile), "Lohn"));
            }
        }
    }
}
