/*
 * Tests that drive the setup manager silently against a temporary folder, and then uninstall what
 * it installed. CreateSetup builds one "Finanz" package and a LiteDB file database whose stored
 * ids match the collected files' hashes. It also writes a shell script in place of 7zr.exe.
 * InstallSilently makes a fresh runtime configuration from that setup on every call, so an update
 * is simply a second call with the same setup. The first test checks the installation and an
 * update over it. It then uninstalls through the uninstall runtime configuration and the
 * UninstallationManager, in the order load, validate, choose, select.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LiteDB;
using Microsoft.Win32;
using IxveNor.Setup.Manager.Arguments;
using IxveNor.Setup.Manager.Manager.Uninstall;
using IxveNor.Setup.Manager.Models.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Functions;
using Xunit;

namespace IxveNor.Tests.Setup.Manager
{
    /// <summary>
    /// The uninstaller database lies below XDG_DATA_HOME (Mono's local application data), which the
    /// test points at its temp folder.
    /// </summary>
    [Collection("SetupExternalMethods")]
    public class SilentInstallationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own
        /// SetupManagers and temp folder.
        /// </summary>
        private readonly SetupManagers managers = new SetupManagers();
        /// <summary>
        /// Saved so that Dispose can put back the process-wide value. It may be null when the
        /// variable was not set.
        /// </summary>
        private readonly string localApplicationData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        /// <summary>
        /// The variable is process-wide. The collection attribute keeps these tests from running in
        /// parallel with others in "SetupExternalMethods" that could also change it.
        /// </summary>
        public SilentInstallationTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", managers.PathOf("LocalAppData"));

        public void Dispose()
        {
            // Restored before the managers are disposed, so that later tests find the environment
            // as it was.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", localApplicationData);
            managers.Dispose();
        }

        /// <summary>
        /// The setup's files lie in Data\FileDatabase.db, a 7-Zip archive holding temp.db; a script in
        /// the place of 7zr.exe copies the test's file database out (LiteDB's file and its log).
        /// </summary>
        private InstallerSetup CreateSetup()
        {
            // The folder must exist before LiteDatabase can create FileDatabase.db in it.
            Directory.CreateDirectory(managers.PathOf("Data"));
            using (var database = new LiteDatabase(managers.PathOf("Data", "FileDatabase.db")))
            {
                // The ids "dll" and "txt" are the hashes given to the collected files below, and
                // the contents are what the test later reads back from the installed files.
                database.FileStorage.Upload("dll", "Finanz.dll", new MemoryStream(Encoding.UTF8.GetBytes("dll 24.1")));
                database.FileStorage.Upload("txt", "Finanz.txt", new MemoryStream(Encoding.UTF8.GetBytes("txt 24.1")));
            }

            // The script takes its second argument as the source file and its third, minus a
            // leading "-o", as the target folder, turning backslashes into slashes. It copies the
            // source to temp.db and "<name>-log.db" to temp-log.db beside it.
            var sevenZip = managers.PathOf("Required", "7zr.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(sevenZip));
            File.WriteAllText(sevenZip, "#!/bin/sh\nsource=$(printf '%s' \"$2\" | tr '\\\\' '/')\ntarget=$(printf '%s' \"${3#-o}\" | tr '\\\\' '/')\n" +
                "cp \"$source\" \"$target/temp.db\"\ncp \"${source%.db}-log.db\" \"$target/temp-log.db\"\n");
            // Without the execute bit the script could not be started as a program. WaitForExit
            // makes sure the bit is set before the setup runs.
            Process.Start("chmod", "+x " + sevenZip).WaitForExit();

            // The builder lists a package's files in the package and, with their content's hash, among
            // the setup's collected files.
            var dll = new ProductSettings { Product = "Finanz", TargetPath = new ComparablePath(@"$SetupStandardInstallationPath$\bin\Finanz.dll") };
            // The same ProductSettings instances are used again in FileInformations, so each
            // collected file points at the package's own entry.
            var txt = new ProductSettings { Product = "Finanz", TargetPath = new ComparablePath(@"$SetupStandardInstallationPath$\Finanz.txt") };
            // The DeleteFile function removes veraltet.txt from the installation path after
            // installing, and the registry value and the INI entry give the test three more
            // results to check.
            var package = new PackageSettings
            {
                Type = "Finanz",
                Files = new List<ProductSettings> { dll, txt },
                Configuration = new PackageConfiguration
                {
                    VisibleInProductsList = "true",
                    DeleteFile = new List<DeleteFile>
                    {
                        new DeleteFile { Name = SetupFunktionen.DeleteFile, Path = new ComparablePath("$SetupStandardInstallationPath$"), FileName = new ComparablePath("veraltet.txt", true), ExecuteAtInstallation = true, After = true }
                    }
                },
                Variables = new List<Variable>(),
                TypeSwitch = new List<IxveNor.Setup.Models.Installation.Switch>(),
                RegistryKeys = new List<RegistryValue> { new RegistryValue { Root = "HKCU", Key = managers.RegistryKey, Name = "Version", Type = "SZ", Value = "24.1" } },
                IniFiles = new List<IniFileDefinition>
                {
                    new IniFileDefinition { Directory = "$SetupStandardInstallationPath$", Name = "Finanz.ini", Section = "Allgemein", Key = "Sprache", Value = "DE", Overwrite = true }
                }
            };
            // LanguageSettings "D" is what the first test expects to find written as
            // "SetupLand":"de" in installation.setup.
            return new InstallerSetup
            {
                RegistryKeyName = managers.RegistryKeyName,
                VersionString = "24.1.0.0",
                LanguageSettings = new LanguageSettings { Kuerzel = "D" },
                Packages = new List<PackageSettings> { package },
                FileInformations = new List<CollectedFile>
                {
                    new CollectedFile { Hash = "dll", ProductSettings = new List<ProductSettings> { dll } },
                    new CollectedFile { Hash = "txt", ProductSettings = new List<ProductSettings> { txt } }
                }
            };
        }

        /// <summary>
        /// Returns the result of StartSilentInstallation. The path given in the arguments takes the
        /// place of the standard installation path for the whole run.
        /// </summary>
        private async Task<bool> InstallSilently(InstallerSetup setup, string programDirectory)
        {
            var configuration = managers.CreateSetupRuntimeConfiguration(setup);
            configuration.SetCommandLineOptions(new InstallerArguments { Silent = true, AutomaticInstallationInstallPath = programDirectory });
            return await managers.CreateSilentInstallationManager(configuration).StartSilentInstallation();
        }

        [Fact]
        public async Task SilentInstallationInstallsUpdatesKeepingItsInstanceAndIsUninstalled()
        {
            var setup = CreateSetup();
            var program = managers.PathOf("Programm");
            Directory.CreateDirectory(program);
            // Created beforehand, so that the DeleteFile function has a file to remove.
            File.WriteAllText(Path.Combine(program, "veraltet.txt"), "alt");

            Assert.True(await InstallSilently(setup, program));

            Assert.Equal("dll 24.1", File.ReadAllText(Path.Combine(program, "bin", "Finanz.dll")));
            Assert.Equal("txt 24.1", File.ReadAllText(Path.Combine(program, "Finanz.txt")));
            // Gone because of the package's DeleteFile function run after installing.
            Assert.False(File.Exists(Path.Combine(program, "veraltet.txt")));
            // Only "Sprache = DE" is checked, so the spacing around "=" is part of what the INI
            // writer must produce.
            Assert.Contains("Sprache = DE", File.ReadAllText(Path.Combine(program, "Finanz.ini")));
            Assert.Equal("24.1", managers.RegistryManager.GetKeyValue(RegistryHive.CurrentUser, managers.RegistryKey, "Version", string.Empty));
            Assert.Contains("\"SetupLand\":\"de\"", File.ReadAllText(Path.Combine(program, "installation.setup")));
            // Single() requires exactly one instance key for the setup's registry key name, and
            // the first installation gets instance number 1.
            var instance = managers.RegistryManager.GetInstallationRegistryKeys(managers.RegistryKeyName).Single();
            Assert.EndsWith("\\1", instance.Name);
            Assert.True(new ComparablePath(instance.Installationspfad).IsEqual(new ComparablePath(program)));
            // The uninstaller record is read from the LiteDB database under XDG_DATA_HOME, which
            // the constructor moved to the temp folder.
            var recorded = (await managers.UninstallInformationsManager.LoadInstallations()).Single();
            Assert.Equal("1", recorded.InstanceNumber);
            // Three recorded files for a package that lists two.
            Assert.Equal(3, recorded.Packages.Single().InstalledFiles.Count);

            // The update runs over the same path: it writes the changed file again, skips the file
            // the test holds open and keeps instance 1.
            File.WriteAllText(Path.Combine(program, "bin", "Finanz.dll"), "geändert");
            // FileShare.None keeps the installer from opening Finanz.txt while the update runs.
            // The update still reports success, because it goes on past the file.
            using (new FileStream(Path.Combine(program, "Finanz.txt"), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.True(await InstallSilently(setup, program));
            }

            Assert.Equal("dll 24.1", File.ReadAllText(Path.Combine(program, "bin", "Finanz.dll")));
            // Each protocol entry is a function that yields its text, so it is called here to
            // match the words "gesperrt" and "Finanz.txt".
            Assert.Contains(managers.Logger.GetUserProtocoll(), x => x().Contains("gesperrt") && x().Contains("Finanz.txt"));
            // Still one instance key ending in "\1", so an update over the same path does not add
            // a second instance.
            Assert.EndsWith("\\1", managers.RegistryManager.GetInstallationRegistryKeys(managers.RegistryKeyName).Single().Name);
            Assert.Equal("1", (await managers.UninstallInformationsManager.LoadInstallations()).Single().InstanceNumber);

            var configuration = managers.CreateUninstallRuntimeConfiguration();
            await configuration.LoadInstallationsFromUninstallerDatabase();
            await configuration.ValidateInstallationsFromUninstallerDatabase();
            // Single() holds because the update kept one uninstaller record, checked at 141.
            configuration.SetInstallationToUninstall(configuration.GetInstallations().Single());
            configuration.SetSelectedProgramIds(new[] { "Finanz" });
            var uninstallation = new UninstallationManager(managers.Logger, managers.Logger, managers.BackupManager, configuration, managers.CreateFunctionsManager(configuration),
                managers.RegistryManager, managers.FileSystemManager, managers.RuntimeVariablesManager, managers.InstallationInformationManger,
                managers.UninstallInformationsManager, managers.RuntimeInformations);
            // The callback would cancel on a blocked file. Nothing is held open here any more, so
            // the result must be true.
            Assert.True(await uninstallation.UninstallProducts((path, process) => Task.FromResult(FileIsBlockedResult.CancelSetup)));
            Assert.True(await uninstallation.FinishUninstallation());

            // Only the bin folder and the INI file are checked. Removing the folder means
            // Finanz.dll went with it.
            Assert.False(Directory.Exists(Path.Combine(program, "bin")));
            Assert.False(File.Exists(Path.Combine(program, "Finanz.ini")));
            // The typed null default tells apart a removed value from an empty string.
            Assert.Null(managers.RegistryManager.GetKeyValue(RegistryHive.CurrentUser, managers.RegistryKey, "Version", (string)null));
            Assert.Empty(managers.RegistryManager.GetInstallationRegistryKeys(managers.RegistryKeyName));
            Assert.Empty(await managers.UninstallInformationsManager.LoadInstallations());
        }

        /// <summary>
        /// A package function marked After and AtEnd runs once, at the end of the installation.
        /// </summary>
        [Fact]
        public async Task SilentInstallationRunsAFunctionForTheEndOnce()
        {
            // Reuses the standard setup and only adds an ExecuteFile function to its single
            // package.
            var setup = CreateSetup();
            var runs = managers.PathOf("Skripte", "laeufe.txt");
            var script = managers.PathOf("Skripte", "zaehle.sh");
            Directory.CreateDirectory(Path.GetDirectoryName(script));
            // Each run appends one line to laeufe.txt, so the line count equals the number of
            // runs.
            File.WriteAllText(script, "#!/bin/sh\necho lauf >> '" + runs + "'\n");
            // The script is started as a program, so it must be executable before the installation
            // reaches it.
            Process.Start("chmod", "+x " + script).WaitForExit();
            setup.Packages.Single().Configuration.ExecuteFile = new List<ExecuteFile>
            {
                new ExecuteFile { Name = SetupFunktionen.ExecuteFile, Path = new ComparablePath(Path.GetDirectoryName(script)), Filename = new ComparablePath("zaehle.sh"), ExecuteAtInstallation = true, After = true, AtEnd = true }
            };

            Assert.True(await InstallSilently(setup, managers.PathOf("Programm")));

            // Exactly one line: the function ran once, although it is flagged both After and
            // AtEnd.
            Assert.Single(File.ReadAllLines(runs));
        }

        /// <summary>
        /// The installer's progress page asks what to do with a blocked file: cancelling stops the
        /// installation and leaves the file, retrying once it is free writes it.
        /// </summary>
        [Fact]
        public async Task ABlockedFileStopsTheInstallationWhenCanceledAndIsWrittenOnRetry()
        {
            // Builds the same setup, but drives the InstallationManager directly without the
            // Silent flag, so a blocked file goes to the callback instead of being skipped.
            var setup = CreateSetup();
            var program = managers.PathOf("Programm");
            var blockedFile = Path.Combine(program, "Finanz.txt");
            Directory.CreateDirectory(program);
            // The existing content "alt" lets the test tell an untouched file from one the
            // installer wrote.
            File.WriteAllText(blockedFile, "alt");
            var configuration = managers.CreateSetupRuntimeConfiguration(setup);
            configuration.SetCommandLineOptions(new InstallerArguments { AutomaticInstallationInstallPath = program });
            var manager = managers.CreateInstallationManager(configuration, managers.BackupManager, managers.CreateExternProgramsManager(configuration));
            // Takes the installation path from AutomaticInstallationInstallPath, as the command
            // line would give it.
            Assert.True(await manager.SelectInstallationViaStartparameter());

            // FileShare.Read lets others read the file but not write it, so the installer's write
            // is blocked. The stream is released only inside the second callback.
            var held = new FileStream(blockedFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            var blockedPaths = new List<string>();
            // The callback gets the blocked path. Answering CancelSetup makes InstallProducts
            // return false and leaves the file as it was.
            Assert.False(await manager.InstallProducts((path, process) =>
            {
                blockedPaths.Add(path.NormalizedPath);
                return Task.FromResult(FileIsBlockedResult.CancelSetup);
            }));
            Assert.Equal("alt", File.ReadAllText(blockedFile));

            Assert.True(await manager.InstallProducts((path, process) =>
            {
                blockedPaths.Add(path.NormalizedPath);
                // Releasing the file before answering Retry lets the next attempt succeed.
                held.Dispose();
                return Task.FromResult(FileIsBlockedResult.Retry);
            }));
            Assert.Equal("txt 24.1", File.ReadAllText(blockedFile));
            // Two calls for Finanz.txt, one in each run. After the retry the file was written
            // without the callback being asked again.
            Assert.Equal(2, blockedPaths.Count(x => x.EndsWith("Finanz.txt")));
        }
    }
}
