/*
 * Exercises the repository that reads, validates, merges and writes schema XML. Each test runs
 * inside its own SampleFolder, so no file outlives the test. Files are placed where the locator's
 * path getters point, then read back through ReadAndValidate, ReadDbSchema, the composition
 * methods or the script reader. The tests pin down the rules a change must keep: bad schemas are
 * rejected with ArgumentException, a missing file gives null, info and intern files are merged,
 * data survives a round trip through Write, and the composition file must exist before a save
 * writes anything.
 */
using System;
using System.IO;
using System.Linq;
using IxveNor.StandardXmlReader;
using IxveNor.StandardXmlReader.Models;
using Xunit;

namespace IxveNor.Tests.StandardXmlReader
{
    public class XmlRepositoryTests
    {
        [Fact]
        public void ReadAndValidateReadsValidFileAndResolvesMappedOptions()
        {
            using (var folder = new SampleFolder())
            {
                var repository = new XmlRepository(folder.Locator);
                // The file goes to the locator's standard path, the location the repository's
                // other readers use as well.
                var file = folder.Write(folder.Locator.GetStandardXmlFullFileName(), SampleFolder.Standard);

                var xml = repository.ReadAndValidate(file, false);

                Assert.Equal(3, xml.Version);
                Assert.Equal(new[] { "KUNDEN", "DEBITOREN" }, xml.Tabellen.Items.Select(t => t.Name));
                Assert.Equal(StandardXmlDatenTyp.Boolean, xml.Tabellen.Items[0].Felder.Items[1].Datentyp);
                // DE has no OptionenSQL of its own. The reader is expected to give it KU's options
                // as the very same instance.
                Assert.Same(xml.Blobkeys.Items[0].OptionenSQL, xml.Blobkeys.Items[1].OptionenSQL);
                Assert.True(xml.Blobkeys.Items[1].OptionenSQL.KeyAuto);
                // A missing file yields null instead of an exception.
                Assert.Null(repository.ReadAndValidate(Path.Combine(folder.Root, "fehlt.xml"), false));
            }
        }

        /// <summary>
        /// Three rejected cases. Table names that differ only in case count as duplicates. An empty
        /// Datentyp is undefined. ja is not accepted as a Boolean default, while Standard's 1 is.
        /// </summary>
        [Theory]
        [InlineData("<Tabelle><Name>KUNDEN</Name></Tabelle><Tabelle><Name>Kunden</Name></Tabelle>")]
        [InlineData("<Tabelle><Name>KUNDEN</Name><Felder><Feld><Name>NR</Name><Datentyp></Datentyp></Feld></Felder></Tabelle>")]
        [InlineData("<Tabelle><Name>KUNDEN</Name><Felder><Feld><Name>AKTIV</Name><Datentyp>Boolean</Datentyp><Vorgabewert>ja</Vorgabewert></Feld></Felder></Tabelle>")]
        public void ReadAndValidateRejectsDuplicateUndefinedTypeAndBadDefault(string tabellen)
        {
            using (var folder = new SampleFolder())
            {
                // ReadAndValidate takes the file name directly, so this file need not sit at the
                // locator's standard path.
                var file = folder.Write(Path.Combine(folder.Root, "Standard.xml"), SampleFolder.Schema(tabellen));
                Assert.Throws<ArgumentException>(() => new XmlRepository(folder.Locator).ReadAndValidate(file, false));
            }
        }

        [Fact]
        public void ReadDbSchemaMergesInfoAndInternFiles()
        {
            using (var folder = new SampleFolder())
            {
                var locator = folder.Locator;
                folder.Write(locator.GetStandardXmlFullFileName(), SampleFolder.Standard);
                folder.Write(locator.GetStandardInfoXmlFullFileName(), SampleFolder.StandardInfo);
                var repository = new XmlRepository(locator);

                // With true the info file is left out, so every table's Info stays null even
                // though that file exists.
                var only = repository.ReadDbSchema(true);
                // Only the two standard tables appear, because no intern file has been written
                // yet.
                Assert.Equal(2, only.Tabellen.Count);
                Assert.All(only.Tabellen, t => Assert.Null(t.Info));

                // The intern file contributes one extra table, INTERN_TAB, with an empty Blobkeys
                // element and no scripts.
                folder.Write(locator.GetInternXmlFullFileName(), SampleFolder.Schema(SampleFolder.Table("INTERN_TAB"), "<Blobkeys/>"));
                var schema = repository.ReadDbSchema();

                Assert.Equal("Kunde", schema.Blobkeys.Single(b => b.Blobkey.Name == "KU").Info.Bezeichnung);
                Assert.Equal("IsActive", schema.Tabellen[0].Info.Felder[0].ApiName);
                Assert.Equal("JaNein", schema.Enums.Single().OrmName);
                // Intern tables follow the standard ones and are the only ones with IsIntern set.
                Assert.Equal(new[] { false, false, true }, schema.Tabellen.Select(t => t.IsIntern));
                // Only top-level scripts are listed. The dependent Kunden.sub stays nested under
                // its parent.
                Assert.Equal(new[] { "Kunden.list" }, schema.SqlSkripte.Select(s => s.Name));
            }
        }

        [Fact]
        public void WriteRoundTripCompositionAndScripts()
        {
            using (var folder = new SampleFolder())
            {
                var locator = folder.Locator;
                var repository = new XmlRepository(locator);
                // SYSTEM\M01 does not exist yet, so Write has to create the target folder for the
                // reread to succeed.
                var written = new FileInfo(Path.Combine(folder.Root, "SYSTEM", "M01", "Mandant.xml"));
                repository.Write(repository.ReadAndValidate(folder.Write(locator.GetStandardXmlFullFileName(), SampleFolder.Standard), false), written);
                var reread = repository.ReadAndValidate(written.FullName, true);
                // The Boolean default survives the round trip as the text 1.
                Assert.Equal("1", reread.Tabellen.Items[0].Felder.Items[1].Vorgabewert);
                // Dependent scripts are written back nested under their parent.
                Assert.Equal("Kunden.sub", reread.SqlSkripte.Items[0].AbhaengigeSkripte.Items[0].Name);

                var composition = new StandardCompositionXml
                {
                    Kompositionen = new[]
                    {
                        new StandardCompositionXml.Komposition
                        {
                            OrmName = "Kunde", FelderAusSichten = new System.Collections.Generic.List<StandardCompositionXml.FeldAusSicht>(),
                            FelderAusTabellen = new System.Collections.Generic.List<StandardCompositionXml.FeldAusTabelle>(),
                            UnterModelle = new System.Collections.Generic.List<StandardCompositionXml.UnterModell>(),
                            AlleFelderImportierenAus = new System.Collections.Generic.List<string> { "KUNDEN" }
                        }
                    }
                };
                // With no composition file in place, saving writes nothing and reading throws
                // InvalidOperationException.
                repository.SaveCompositionXml(composition);
                Assert.False(File.Exists(locator.GetStandardCompositionXmlFullFileName()));
                Assert.Throws<InvalidOperationException>(() => repository.ReadCompositionDescriptors());
                // An empty DBSchema root is enough for saving and reading to work.
                folder.Write(locator.GetStandardCompositionXmlFullFileName(), "<DBSchema xmlns=\"http://www.ixvenor.de\" />");
                repository.SaveCompositionXml(composition);
                var komposition = repository.ReadCompositionDescriptors().Single();
                Assert.Equal("Kunde", komposition.OrmName);
                Assert.Equal(new[] { "KUNDEN" }, komposition.AlleFelderImportierenAus);

                // Script files are located by name through the locator. Their content comes back
                // split at the newline.
                folder.Write(locator.GetScriptFullFileName("Kunden.list"), "SELECT *\nFROM KUNDEN");
                Assert.Equal(new[] { "SELECT *", "FROM KUNDEN" }, repository.GetScriptStatement("Kunden.list"));
                // The content provider returns the same two lines.
                Assert.Equal(2, new StandardXmlContentProvider(locator, repository).ReadSkript("Kunden.list").Length);
                // An unknown script name throws FileNotFoundException instead of returning an
                // empty result.
                Assert.Throws<FileNotFoundException>(() => repository.GetScriptStatement("Fehlt"));
            }
        }

        [Fact]
        public void CompositionWithoutFieldListsIsSaved()
        {
            using (var folder = new SampleFolder())
            {
                var locator = folder.Locator;
                folder.Write(locator.GetStandardCompositionXmlFullFileName(), "<DBSchema xmlns=\"http://www.ixvenor.de\" />");
                var repository = new XmlRepository(locator);
                // No field list is set, and both save and read back must still work.
                var komposition = new StandardCompositionXml.Komposition { OrmName = "Kunde" };

                repository.SaveCompositionXml(new StandardCompositionXml { Kompositionen = new[] { komposition } });

                Assert.Equal("Kunde", repository.ReadCompositionDescriptors().Single().OrmName);
            }
        }

        [Fact]
        public void CompositionWithoutFieldListsIsCloned()
        {
            // Cloning a Komposition without field lists gives an empty FelderAusTabellen.
            // Assert.Empty would fail on null.
            var copy = new StandardCompositionXml.Komposition { OrmName = "Kunde" }.Clone();

            Assert.Equal("Kunde", copy.OrmName);
            Assert.Empty(copy.FelderAusTabellen);
        }
    }
}
