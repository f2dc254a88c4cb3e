/*
 * Tests that IniParser.TryGetKeyInSection finds a key in a temp ini file and reports false for a
 * missing file, section or key, and that LeadSynchronisation returns null without calling its
 * error callback when no plugin assembly is present.
 */
using System;
using System.IO;
using IxveNor.Erp.Crm.Plugins;
using Xunit;

namespace IxveNor.Tests.Erp.Crm.Plugins
{
    public class CrmPluginsTests
    {
        [Fact]
        public void TryGetKeyInSectionFindsKeyAndReportsWhatIsMissing()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var ini = Path.Combine(folder, "crm.ini");
                // The value is stored in quotes; the expected result has them removed.
                File.WriteAllText(ini, "[Leads]\nServer=\"crm.example\"\n");
                var parser = new IxveNor.Erp.Crm.Plugins.Models.IniParser();

                Assert.True(parser.TryGetKeyInSection(ini, "Leads", "Server", out var value));
                Assert.Equal("crm.example", value);
                // A missing file gives false and sets the out value to null.
                Assert.False(parser.TryGetKeyInSection(Path.Combine(folder, "fehlt.ini"), "Leads", "Server", out value));
                Assert.Null(value);
                // The key exists but in another section, so the lookup fails.
                Assert.False(parser.TryGetKeyInSection(ini, "Andere", "Server", out value));
                Assert.False(parser.TryGetKeyInSection(ini, "Leads", "Port", out value));
                Assert.Null(value);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LeadSynchronisationIsNullWithoutPluginAssembly()
        {
            var gemeldet = false;

            // The three callbacks supply data path and mandant and report errors; the last one
            // only sets a flag so the test can check it stayed silent.
            var synchronisation = Initialize.LeadSynchronisation(() => "daten", () => "mandant", (a, b, c) => gemeldet = true);

            Assert.Null(synchronisation);
            Assert.False(gemeldet);
        }
    }
}
