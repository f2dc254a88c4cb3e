/*
 * Tests for the uninstall side: the uninstaller database, the uninstall runtime configuration, the
 * search for open processes and the UninstallationManager. Install reproduces what an installation
 * leaves behind. That is two files under a "Programm" folder, a registry value, an instance key
 * and an uninstaller record with package settings, so the tests can start without running the
 * installer. The constructor moves XDG_DATA_HOME into the temp folder and Dispose restores it.
 * Because of that, every database the managers open lies in the test's folder. The collection
 * attribute keeps these tests from running in parallel with others that change the same variable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using Microsoft.Win32;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Manager.Uninstall;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using Xunit;

namespace IxveNor.Tests.Setup.Manager
{
    /// <summary>
    /// The uninstaller database lies in the local application data folder, which Mono takes from
    /// XDG_DATA_HOME: the tests point it at their temp folder.
    /// </summary>
    [Collection("SetupExternalMethods")]
    public class UninstallTests : IDisposable
    {
        /// <summary>
        /// A new SetupManagers per test, since xUnit builds a class instance for each test.
        /// </summary>
        private readonly SetupManagers managers = new SetupManagers();
        /// <summary>
        /// Kept so that Dispose can put back the process-wide value, which may be null.
        /// </summary>
        private readonly string localApplicationData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public UninstallTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", managers.PathOf("LocalAppData"));

        public void Dispose()
        {
            // Restored before the managers are disposed.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", localApplicationData);
            managers.Dispose();
        }

        /// <summary>
        /// An installation of the package "Finanz" (bin\Finanz.dll, Finanz.txt, a registry value)
        /// as the installer leaves it: files, instance key and uninstaller record.
        /// </summary>
        private async Task<InstallationInformation> Install()
        {
            // Both the installation path and the AppData path of the record point at this folder.
            var programDirectory = managers.PathOf("Programm");
            Directory.CreateDirectory(Path.Combine(programDirectory, "bin"));
            // The contents do not matter. The tests only check whether the files still exist.
            File.WriteAllText(Path.Combine(programDirectory, "bin", "Finanz.dll"), "dll");
            File.WriteAllText(Path.Combine(programDirectory, "Finanz.txt"), "text");
            var registryValue = new RegistryValue { Root = "HKCU", Key = managers.RegistryKey, Name = "Pfad", Type = "SZ", Value = programDirectory };
            // Written directly through the registry manager, and listed below among
            // CreatedRegistryEntries, so the uninstaller knows to remove it.
            await managers.RegistryManager.WriteKey(registryValue.Root, registryValue.Key, registryValue.Name, registryValue.Type, registryValue.Value);
            // The returned instance number becomes the record's InstanceNumber, tying the record
            // to its instance key.
            var instanceNumber = await managers.RegistryManager.WriteNewInstallationRegistryKey(managers.RegistryKeyName, new ComparablePath(programDirectory));

            // The installed files are given by InternPath relative to the installation path. The
            // first test expects bin\Finanz.dll to resolve to Programm/bin/Finanz.dll.
            var information = new InstallationInformation
            {
                InstallationspathAsString = programDirectory,
                AppDataPathAsString = programDirectory,
                InstanceNumber = instanceNumber.ToString(),
                VersionString = "24.1.0.0",
                SetupRegistryKeyName = managers.RegistryKeyName,
                Packages = new List<PackageInfo>
                {
                    new PackageInfo
                    {
                        Id = "Finanz", IsInstalled = true, VersionString = "24.1.0.0",
                        InstalledFiles = new List<InstalledFile>
                        {
                            new InstalledFile { PathType = InstalledFilePathType.Installation, InternPath = @"bin\Finanz.dll" },
                            new InstalledFile { PathType = InstalledFilePathType.Installation, InternPath = "Finanz.txt" }
                        },
                        CreatedRegistryEntries = new List<RegistryValue> { registryValue }
                    }
                }
            };
            // Package settings kept with the record. The display name "Finanzbuchhaltung" and the
            // executable Finanz.exe are what the open-processes test relies on.
            var package = new PackageSettings
            {
                Type = "Finanz",
                Configuration = new PackageConfiguration
                {
                    VisibleInProductsList = "true", CheckOpenProcesses = true, Icon = new ComparablePath("Finanz.png"),
                    DisplayNames = new List<KeyValuePair> { new KeyValuePair { Key = "de-DE", Value = "Finanzbuchhaltung" } }
                },
                Variables = new List<Variable>(),
                Files = new List<ProductSettings>
                {
                    new ProductSettings { Product = "Finanz", TargetPath = new ComparablePath(@"$SetupStandardInstallationPath$\bin\Finanz.dll") },
                    new ProductSettings { Product = "Finanz", TargetPath = new ComparablePath(@"$SetupStandardInstallationPath$\Finanz.exe"), IsExecutable = true }
                }
            };
            // CheckOpenProcesses is set both here and on the package configuration.
            var setup = new InstallerSetup { RegistryKeyName = managers.RegistryKeyName, VersionString = "24.1.0.0", CheckOpenProcesses = true, LanguageSettings = new LanguageSettings { Kuerzel = "D" } };
            // Stores the record together with the package settings, under the record's instance
            // number.
            Assert.True(await managers.UninstallInformationsManager.AddOrUpdateInstallation(setup, information, new List<Icon>(), new[] { package }));
            return information;
        }

        [Fact]
        public async Task UninstallerDatabaseKeepsAnInstallationAndTheConfigurationGivesItsPackages()
        {
            var information = await Install();
            var informations = managers.UninstallInformationsManager;

            Assert.Equal(information.InstanceNumber, (await informations.LoadInstallations()).Single().InstanceNumber);
            // The package settings are looked up by the instance number from Install.
            Assert.Equal("Finanz", informations.LoadInstallationPackageConfigurations(information.InstanceNumber).Single().Type);

            var configuration = managers.CreateUninstallRuntimeConfiguration();
            // Loading reads the records, and validating checks them before GetInstallations offers
            // them.
            Assert.True(await configuration.LoadInstallationsFromUninstallerDatabase());
            Assert.True(await configuration.ValidateInstallationsFromUninstallerDatabase());
            var installation = configuration.GetInstallations().Single();
            // The configuration rebuilds an InstallerSetup per instance from the stored package
            // settings.
            Assert.Equal("Finanz", configuration.GetInstallerSetup(installation.InstanceNumber).Packages.Single().Type);
            configuration.SetInstallationToUninstall(installation);
            configuration.SetSelectedProgramIds(new[] { "Finanz" });
            // Only packages whose ids were selected are returned, here the single "Finanz".
            Assert.Equal("Finanz", configuration.GetAllPackagesToUninstall().Single().Type);
            // Backslashes are replaced so the path can be compared with PathOf's result.
            Assert.Equal(managers.PathOf("Programm", "bin", "Finanz.dll"), installation.Packages.Single().InstalledFilesFullPath.First().NormalizedPath.Replace('\\', '/'));

            // An installation whose instance key is gone is no longer offered.
            await managers.RegistryManager.RemoveInstallationRegistryKey(managers.RegistryKeyName, information.InstanceNumber);
            // Loading and validating again are both needed for GetInstallations to reflect the
            // removed key.
            await configuration.LoadInstallationsFromUninstallerDatabase();
            await configuration.ValidateInstallationsFromUninstallerDatabase();
            Assert.Empty(configuration.GetInstallations());

            // The record itself is removed only here, after which LoadInstallations returns
            // nothing.
            Assert.True(await informations.RemoveInstallation(information.InstanceNumber));
            Assert.Empty(await informations.LoadInstallations());
        }

        /// <summary>
        /// The older setup's uninstaller database (IxveNorSetupDatabase.db) is merged into the
        /// current one: its newer record without package settings keeps the current ones. The
        /// manager is made here, so that both databases lie in the test's folder.
        /// </summary>
        [Fact]
        public async Task MergingTheOlderUninstallerDatabaseKeepsThePackageSettingsItLacks()
        {
            // Built by hand with its own UninstallationLiteDbManager, instead of taken from
            // SetupManagers.
            var informations = new UninstallInformationsManager(managers.Logger, managers.FileSystemManager, new UninstallationLiteDbManager(managers.Logger, managers.FileSystemManager, managers.LiteDbManager));
            var information = new InstallationInformation { InstanceNumber = "1", VersionString = "24.1.0.0", InstallationspathAsString = managers.PathOf("Programm"), Packages = new List<PackageInfo>() };
            var setup = new InstallerSetup { RegistryKeyName = managers.RegistryKeyName, VersionString = "24.1.0.0" };
            // The current database gets instance 1 with the package settings "Finanz".
            Assert.True(await informations.AddOrUpdateInstallation(setup, information, new List<Icon>(), new[] { new PackageSettings { Type = "Finanz" } }));
            // The older database is put in the uninstaller folder under LocalAppData, named after
            // the company name.
            var uninstallerDirectory = Path.Combine(managers.PathOf("LocalAppData"), Branding.CompanyName + "_Uninstaller");
            var olderDatabase = Path.Combine(uninstallerDirectory, "IxveNorSetupDatabase.db");
            // The older record, stored as instance 1 in the "Installationsinformationen"
            // collection, differs only by its installation date, and no package settings are
            // stored with it.
            using (var database = new LiteDatabase(olderDatabase))
            {
                // The same instance is changed after it was added to the current database. Only
                // the older database holds the new date.
                information.Installationdate = DateTime.Today;
                database.GetCollection<InstallationInformation>("Installationsinformationen").Insert(information.InstanceNumber, information);
            }

            // Where LiteDB keeps the data in its log file (as under Mono), the log goes beside the
            // copy TempDbCopy.db that the merge reads.
            var log = Path.Combine(uninstallerDirectory, "IxveNorSetupDatabase-log.db");
            // Copied only where the log exists, since LiteDB does not always keep data in a
            // separate log file.
            if (File.Exists(log))
            {
                File.Copy(log, Path.Combine(uninstallerDirectory, "TempDbCopy-log.db"));
            }

            // Loading performs the merge: today's date shows that the older database's record won.
            Assert.Equal(DateTime.Today, (await informations.LoadInstallations()).Single().Installationdate);

            // The older database is gone once it has been merged.
            Assert.False(File.Exists(olderDatabase));
            // The package settings from the current database are still there after the merge.
            Assert.Equal("Finanz", informations.LoadInstallationPackageConfigurations("1").Single().Type);
        }

        /// <summary>
        /// handle.exe (Sysinternals) lists the processes holding files in a folder; a script in its
        /// place prints the line it gives for the running Finanz.exe.
        /// </summary>
        [Fact]
        public async Task OpenProcessesManagerFindsTheRunningProgramOfThePackage()
        {
            // Install records Finanz.exe as the package's executable and CheckOpenProcesses as
            // set.
            await Install();
            var handle = managers.PathOf("Required", "handle.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(handle));
            // The printed line carries the test process's own id, so it names a running process.
            // The file path is the script's first argument followed by \Finanz.exe.
            File.WriteAllText(handle, "#!/bin/sh\nprintf '%s\\n' \"Finanz.exe         pid: " + Process.GetCurrentProcess().Id + "   type: File   TEST\\user   1F4: $1\\Finanz.exe\"\n");
            // Made executable so it can be started in place of handle.exe.
            Process.Start("chmod", "+x " + handle).WaitForExit();
            var configuration = managers.CreateUninstallRuntimeConfiguration();
            await configuration.LoadInstallationsFromUninstallerDatabase();
            // Only loaded, not validated: the instance key written by Install is still there.
            configuration.SetInstallationToUninstall(configuration.GetInstallations().Single());
            configuration.SetSelectedProgramIds(new[] { "Finanz" });
            // Built with real collaborators, so that the OpenProcessesManager reaches the
            // handle.exe script through it.
            var externProgramsManager = new ExternProgramsManager(managers.Logger, managers.RuntimeInformations, managers.RuntimeVariablesManager, configuration, managers.RegistryManager,
                managers.FileSystemManager, new CompressManager(managers.Logger, managers.RuntimeInformations, managers.FileSystemManager, managers.SystemManager), managers.Logger,
                new SqlServerManager(managers.Logger), managers.SystemManager);

            var openProcesses = await new OpenProcessesManager(configuration, managers.FileSystemManager, externProgramsManager, managers.RuntimeInformations,
                managers.RuntimeVariablesManager, managers.SystemManager).GetOpenProcesses();

            // The process is reported under the package's German display name, not under the
            // executable's file name.
            Assert.Equal("Finanzbuchhaltung", openProcesses.Single().Name);
        }

        [Fact]
        public async Task UninstallationManagerRemovesFilesFolderAndRegistryEntries()
        {
            var information = await Install();
            var configuration = managers.CreateUninstallRuntimeConfiguration();
            await configuration.LoadInstallationsFromUninstallerDatabase();
            await configuration.ValidateInstallationsFromUninstallerDatabase();
            configuration.SetInstallationToUninstall(configuration.GetInstallations().Single());
            configuration.SetSelectedProgramIds(new[] { "Finanz" });
            // The same collaborators as in the silent installation test, this time with a record
            // made by Install.
            var manager = new UninstallationManager(managers.Logger, managers.Logger, managers.BackupManager, configuration, managers.CreateFunctionsManager(configuration),
                managers.RegistryManager, managers.FileSystemManager, managers.RuntimeVariablesManager, managers.InstallationInformationManger,
                managers.UninstallInformationsManager, managers.RuntimeInformations);

            // In the order the uninstaller's progress page runs them.
            Assert.Equal(2, await manager.CalculateMaxProgress());
            // Runs only functions marked for uninstallation, before and at the start. The package
            // has none, so this must simply succeed.
            Assert.True(await manager.ExecuteFunctions(x => x.ExecuteAtUninstallation && x.Before && x.AtStart));
            // The callback would cancel on a blocked file. No file is held open, so the result
            // must be true.
            Assert.True(await manager.UninstallProducts((path, process) => Task.FromResult(FileIsBlockedResult.CancelSetup)));
            Assert.True(await manager.FinishUninstallation());
            // Clears whatever the backup manager kept back as skipped during the uninstallation.
            Assert.True(await managers.BackupManager.TryDeleteSkippedFilesAndDirectories());
            manager.SetUninstallationDone();

            Assert.True(manager.IsUninstallationDone());
            // The progress reached equals the maximum of 2 computed before the run.
            Assert.Equal(2, await manager.GetActualProgress());
            Assert.False(File.Exists(managers.PathOf("Programm", "Finanz.txt")));
            Assert.False(Directory.Exists(managers.PathOf("Programm", "bin")));
            // The typed null default tells apart a removed value from an empty string.
            Assert.Null(managers.RegistryManager.GetKeyValue(RegistryHive.CurrentUser, managers.RegistryKey, "Pfad", (string)null));
            Assert.Empty(managers.RegistryManager.GetInstallationRegistryKeys(managers.RegistryKeyName));
            Assert.Empty(await managers.UninstallInformationsManager.LoadInstallations());
        }
    }
}
