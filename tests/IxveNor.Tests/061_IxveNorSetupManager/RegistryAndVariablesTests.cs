/*
 * Tests the setup's RegistryManager and RuntimeVariablesManager against the real Windows registry,
 * and checks that loading installations removes the key of a product whose folder is gone. Each
 * test builds its own SetupManagers, so it gets a fresh temp folder and a registry key name of its
 * own. Numbered installation keys, the uninstaller entry and the test's own values stand under
 * HKLM, HKCU or both, as each test shows. Variables are resolved from plain values, from other
 * variables and from registry values, and conditions combine comparisons with AND and OR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Enums.XmlVariables;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.XML;
using Xunit;

namespace IxveNor.Tests.Setup.Manager
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so Dispose removes
    /// each test's registry keys and temp folder.
    /// </summary>
    public class RegistryAndVariablesTests : IDisposable
    {
        private readonly SetupManagers managers = new SetupManagers();

        public void Dispose() => managers.Dispose();

        [Fact]
        public async Task RegistryManagerNumbersInstallationsAndRemovesThem()
        {
            var registry = managers.RegistryManager;

            // Each new installation key gets the next number, starting at 1, and the call returns
            // it.
            Assert.Equal(1, await registry.WriteNewInstallationRegistryKey(managers.RegistryKeyName, new ComparablePath(@"C:\IxveNor\Erste\")));
            Assert.Equal(2, await registry.WriteNewInstallationRegistryKey(managers.RegistryKeyName, new ComparablePath(@"C:\IxveNor\Zweite\")));

            // Sorted by name so the assertions below can rely on the order.
            var installations = registry.GetInstallationRegistryKeys(managers.RegistryKeyName).OrderBy(x => x.Name).ToList();
            // Name is the full key path, and its last part is the installation number.
            Assert.Equal(new[] { "1", "2" }, installations.Select(x => x.Name.Split('\\').Last()));
            // The trailing backslash of the given path is not stored.
            Assert.Equal(@"C:\IxveNor\Erste", installations[0].Installationspfad);
            // The installation date is set when the key is written, so only its date part is
            // compared.
            Assert.Equal(DateTime.Today, installations[0].Installationsdatum.Date);

            // The key is removed by its number.
            Assert.True(await registry.RemoveInstallationRegistryKey(managers.RegistryKeyName, "1"));
            Assert.Equal("2", registry.GetInstallationRegistryKeys(managers.RegistryKeyName).Single().Name.Split('\\').Last());
            // The freed number is given to the next installation.
            Assert.Equal(1, await registry.WriteNewInstallationRegistryKey(managers.RegistryKeyName, new ComparablePath(@"C:\IxveNor\Dritte\")));
        }

        [Fact]
        public async Task RegistryManagerWritesReadsAndDeletesTheUninstallerEntry()
        {
            var registry = managers.RegistryManager;

            // Writes the uninstaller's path, version, name and link, which the version can then be
            // read back from.
            Assert.True(await registry.WriteUninstallerInformations(new ComparablePath(@"C:\Users\Test\AppData\Local\IxveNor_Uninstaller\Uninstaller.exe"), new Version(24, 2, 0, 118), "IxveNor", "https://example.org"));
            Assert.Equal(new Version(24, 2, 0, 118), registry.GetUninstallerVersion());

            Assert.True(await registry.DeleteUninstallerInformations());
            // Once the entry is deleted, GetUninstallerVersion gives null instead of throwing.
            Assert.Null(registry.GetUninstallerVersion());
        }

        [Fact]
        public async Task RegistryManagerWritesTypedValuesAndDeletesThem()
        {
            var registry = managers.RegistryManager;
            var key = managers.RegistryKey;

            // The value is given as text and stored as a DWORD; the first write reports Created,
            // the next one Overwritten.
            Assert.Equal(RegistryKeyResult.Created, await registry.WriteKey("HKCU", key, "Anzahl", "DWORD", "7"));
            Assert.Equal(RegistryKeyResult.Overwritten, await registry.WriteKey("HKCU", key, "Anzahl", "DWORD", "8"));
            // acht cannot be read as a number, so the write reports Error and 8 stays in place.
            Assert.Equal(RegistryKeyResult.Error, await registry.WriteKey("HKCU", key, "Anzahl", "DWORD", "acht"));
            // GetKeyValue returns the stored number typed like the default, 0, which is given for
            // a missing value.
            Assert.Equal(8, registry.GetKeyValue(RegistryHive.CurrentUser, key, "Anzahl", 0));
            // A value that is not there gives back the default.
            Assert.Equal("fehlt", registry.GetKeyValue(RegistryHive.CurrentUser, key, "Name", "fehlt"));

            Assert.Equal(RegistryKeyResult.Deleted, await registry.DeleteKey("HKCU", key, "Anzahl"));
            // A second delete of the same value reports NotFound.
            Assert.Equal(RegistryKeyResult.NotFound, await registry.DeleteKey("HKCU", key, "Anzahl"));
            // A null value name deletes the whole key, after which OpenKey gives null.
            Assert.Equal(RegistryKeyResult.Deleted, await registry.DeleteKey("HKCU", key, null));
            Assert.Null(registry.OpenKey(RegistryHive.CurrentUser, key));
        }

        [Fact]
        public async Task RuntimeVariablesResolveNestedAndRegistryVariablesAndConditions()
        {
            // Writes the registry value that the variable Daten reads below.
            await managers.RegistryManager.WriteKey("HKCU", managers.RegistryKey, "Datenpfad", "SZ", @"D:\Daten");
            // Basis is a plain value, Programm refers to Basis, Daten is read from the registry
            // value just written, and Server and Land are used in the conditions.
            var variables = new List<Variable>
            {
                new Variable { Name = "Basis", Value = @"C:\IxveNor" },
                new Variable { Name = "Programm", Value = @"$Basis$\Programm" },
                new Variable { Name = "Daten", Root = "HKCU", Key = managers.RegistryKey, SearchedValue = "Datenpfad", ResultType = RegistryKeySearchType.KeyValue },
                new Variable { Name = "Server", Value = "true", Result = "true" },
                new Variable { Name = "Land", Value = "CH", Result = "CH" }
            };
            var manager = managers.RuntimeVariablesManager;

            // Resolved in two steps: $Programm$ gives $Basis$\Programm, and $Basis$ then gives
            // C:\IxveNor.
            Assert.Equal(@"C:\IxveNor\Programm\bin", manager.GetValue(@"$Programm$\bin", variables));
            // Daten is replaced with the registry value D:\Daten.
            Assert.Equal(@"D:\Daten\db", manager.GetValue(@"$Daten$\db", variables));

            // Both comparisons hold, so AND is met; with DE instead of CH it fails below.
            Assert.True(manager.ConditionMet("$Server$ = true AND $Land$ = CH", variables));
            Assert.False(manager.ConditionMet("$Server$ = true AND $Land$ = DE", variables));
            // OR is met once one comparison holds.
            Assert.True(manager.ConditionMet("$Land$ = DE OR $Land$ = CH", variables));
            // The escaped string is D:\Daten, compared with the value read from the registry.
            Assert.True(manager.ConditionMet("$Daten$ = D:\\Daten", variables));

            // An unknown variable fails the condition, with or without ignoreIfNotFound.
            Assert.False(manager.ConditionMet("$Fehlt$ = 1", variables));
            Assert.False(manager.ConditionMet("$Fehlt$ = 1", variables, ignoreIfNotFound: true));
            // GetValue leaves an unknown placeholder in the text as it stands.
            Assert.Equal(@"$Fehlt$\x", manager.GetValue(@"$Fehlt$\x", variables));
        }

        [Fact]
        public void RuntimeVariablesResolveACaseInsensitiveVariableWrittenInOtherCase()
        {
            var variables = new List<Variable> { new Variable { Name = "Programm", Value = @"C:\IxveNor", Result = @"C:\IxveNor", CaseInsensitiv = true } };

            // CaseInsensitiv lets $programm$ match the variable Programm.
            Assert.Equal(@"C:\IxveNor\bin", managers.RuntimeVariablesManager.GetValue(@"$programm$\bin", variables));
        }

        /// <summary>
        /// An instance key of an independent product (named by the product, not numbered) whose
        /// folder is gone is removed when the installations are read.
        /// </summary>
        [Fact]
        public async Task ReadingTheInstallationsRemovesTheKeyOfAProductWhoseFolderIsGone()
        {
            // Writes under HKLM, so the test needs write access to that hive.
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).CreateSubKey(managers.RegistryKey + @"\lohn"))
            {
                // The path points into the temp folder at a subfolder that is never created.
                key.SetValue("Installationspfad", managers.PathOf("Geloescht"));
            }
            // The setup names the independent product lohn, the same name as the key written
            // above.
            var configuration = managers.CreateSetupRuntimeConfiguration(new InstallerSetup
            {
                RegistryKeyName = managers.RegistryKeyName,
                VersionString = "24.1.0.0",
                LanguageSettings = new LanguageSettings { Kuerzel = "D" },
                Packages = new List<PackageSettings>
                {
                    new PackageSettings { Type = "Lohn", Configuration = new PackageConfiguration { IndependentProduct = new IndependentProduct { Name = "lohn" } } }
                }
            });

            // Loading the installations succeeds and, as the assertion below shows, removes the
            // key of the missing folder.
            Assert.True(await configuration.LoadInstallations());

            Assert.Empty(managers.RegistryManager.GetInstallationRegistryKeys(managers.RegistryKeyName));
        }
    }
}
