/*
 * Tests the standard XML reader on schema files written into a SampleFolder: which mandant has
 * extra dialogs and the blobkeys of an extra table, column and table key information of a table,
 * script types, the memo extra columns of a table without primary index, and the database types
 * for a database and its programs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Abstractions;
using IxveNor.Erp.Core.StorageInformation;
using IxveNor.StandardXmlReader;
using IxveNor.StandardXmlReader.Generator;
using IxveNor.StandardXmlReader.Helper;
using IxveNor.StandardXmlReader.Models;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace IxveNor.Tests.StandardXmlReader
{
    public class ContentAndMappingTests
    {
        [Fact]
        public void ContentProviderFindsExtraDialogsAndBlobkeysPerTable()
        {
            // The folder is disposed at the end of each test.
            using (var folder = new SampleFolder())
            {
                var locator = folder.Locator;
                folder.Write(locator.GetStandardXmlFullFileName(), SampleFolder.Standard);
                // M01 has the tables "Kunden_extra" and "EXTRADLG", M02 only "KUNDEN_EXTRA", and
                // M03 has no file.
                folder.Write(locator.GetMandantXmlFullFileName("M01"), SampleFolder.Schema(SampleFolder.Table("Kunden_extra") + SampleFolder.Table("EXTRADLG"), "<Blobkeys/>"));
                folder.Write(locator.GetMandantXmlFullFileName("M02"), SampleFolder.Schema(SampleFolder.Table("KUNDEN_EXTRA"), "<Blobkeys/>"));
                // The locator is registered before AddStandardXmlReader so the content provider
                // can be resolved with it.
                var services = new ServiceCollection().AddSingleton<IXmlLocator>(locator).AddStandardXmlReader();
                var provider = services.BuildServiceProvider().GetRequiredService<IStandardXmlContentProvider>();

                // Only M01 counts as having extra dialogs; the missing M03 file gives false, not
                // an exception.
                Assert.True(provider.ExistsExtraDialoge("M01"));
                Assert.False(provider.ExistsExtraDialoge("M02"));
                Assert.False(provider.ExistsExtraDialoge("M03"));
                var standard = provider.GetStandardXmlData();
                var extraTable = provider.GetMandantExtrafieldXmlData("M02").Tabellen.Items[0];
                Assert.False(standard.IsExtradialogTabelle(extraTable));
                // The "_extra" suffix is removed to get the main table name.
                Assert.Equal("Kunden", IStandardXmlContentProviderExtensions.GetMainTableName("Kunden_extra"));
                // For the upper-case "KUNDEN_EXTRA" the single blobkey "KU" is expected.
                Assert.Equal(new[] { "KU" }, standard.GetBlobkeysForTableName(extraTable).Select(b => b.Name));
            }
        }

        [Fact]
        public void MappingBuildsColumnKeyAndScriptInformations()
        {
            using (var folder = new SampleFolder())
            {
                folder.Write(folder.Locator.GetStandardXmlFullFileName(), SampleFolder.Standard);
                // Reads the schema straight from the standard XML without the service container.
                var schema = new XmlRepository(folder.Locator).ReadDbSchema(true);

                var columns = schema.GetColumnInformations("KUNDEN");
                // The columns are expected in order: id column, NR, AKTIV, TS.
                Assert.Equal(new[] { "KUNDEN_ID", "NR", "AKTIV", "TS" }, columns.Select(c => c.Name));
                // NR is primary, unique primary and an automatic key.
                Assert.True(columns[1].IsPrimary && columns[1].IsUniquePrimary && columns[1].IsKeyAuto);
                Assert.Equal(typeof(bool), columns[2].Type);

                // Filtering by Fakt finds exactly one table key entry.
                var fakt = MappingExtensions.GetTableKeyInformations(schema.Tabellen, schema.Blobkeys, StandardXmlProgramm.Fakt).Single();
                Assert.Equal("KU", fakt.TableKey);
                Assert.Equal("NR", fakt.KeyFieldName);
                // The entry lists both the Fakt and the Rewe flag.
                Assert.Equal(TableInformationPrograms.Fakt | TableInformationPrograms.Rewe, fakt.Programme);
                // Alle_Db gives the same table with all programs, the id column, the automatic key
                // and the user default short code.
                var alle = MappingExtensions.GetTableKeyInformations(schema.Tabellen, schema.Blobkeys, StandardXmlProgramm.Alle_Db).Single();
                Assert.Equal("KUNDEN_ID", alle.TableIdFieldname);
                Assert.Equal(TableInformationPrograms.All, alle.Programme);
                Assert.True(alle.IsKeyAuto);
                Assert.Equal("KU", alle.NutzerVorgabenKuerzel);

                var scripts = schema.SqlSkripte.GetScriptInformations();
                Assert.Equal(new[] { "Kunden.list", "Kunden.sub" }, scripts.Select(s => s.ScriptName));
                // Kunden.list is expected as View and Kunden.sub as Undefiniert.
                Assert.Equal(new[] { ModelScriptInformation.ScriptTypes.View, ModelScriptInformation.ScriptTypes.Undefiniert }, scripts.Select(s => s.ScriptType).ToArray());
            }
        }

        [Fact]
        public void MemoExtraColumnsOfATableWithoutPrimaryIndex()
        {
            using (var folder = new SampleFolder())
            {
                // NOTIZ has an index on NR but no primary index.
                var notiz = "<Tabelle><Name>NOTIZ</Name><Felder><Feld><Name>NR</Name><Datentyp>String</Datentyp><Laenge>10</Laenge></Feld></Felder>" +
                            "<Indizes><Index><Name>NR</Name><Feldnamen><Feldname>NR</Feldname></Feldnamen></Index></Indizes></Tabelle>";
                folder.Write(folder.Locator.GetStandardXmlFullFileName(), SampleFolder.Schema(notiz, "<Blobkeys/>"));
                var schema = new XmlRepository(folder.Locator).ReadDbSchema(true);

                var columns = schema.GetColumnInformationsMemoExtra("NOTIZ");

                // The memo extra table gets only its own id column, named after the table, and TS.
                Assert.Equal(new[] { "NOTIZ_EXTRA_ID", "TS" }, columns.Select(c => c.Name));
            }
        }

        [Fact]
        public void DatenbankenTypCollectorMapsProgramsToDatabases()
        {
            var blobkey = new Blobkey { Datenbank = StandardXmlDatenbank.Mandant, Programmnamen = new List<string> { "FAKT", "ARTIKELMAN" } };
            // Sorted because the order of the returned types is not fixed; each of the two
            // programs adds one mandant type.
            Assert.Equal(new[] { DatabaseType.StandardMandant, DatabaseType.ArtikelmanagerMandant }, blobkey.GetDatabaseTypes().OrderBy(x => x).ToArray());
            // The Daten database gives its type even with no programs.
            Assert.Equal(new[] { DatabaseType.Daten }, DatenbankenTypCollector.DatenbanktypenAusProgrammname(StandardXmlDatenbank.Daten, new StandardXmlProgramm[0]).ToArray());
            // For the Jahr database Fakt alone gives no type, while Alle_Db gives the standard and
            // LohnCh year types.
            Assert.Empty(DatenbankenTypCollector.DatenbanktypenAusProgrammname(StandardXmlDatenbank.Jahr, new[] { StandardXmlProgramm.Fakt }));
            Assert.Equal(new[] { DatabaseType.StandardJahr, DatabaseType.LohnChJahr },
                DatenbankenTypCollector.DatenbanktypenAusProgrammname(StandardXmlDatenbank.Jahr, new[] { StandardXmlProgramm.Alle_Db }).OrderBy(x => x).ToArray());
            // An Unknown database throws ArgumentNullException even with an empty program list.
            Assert.Throws<ArgumentNullException>(() => DatenbankenTypCollector.DatenbanktypenAusProgrammname(StandardXmlDatenbank.Unknown, new StandardXmlProgramm[0]));
        }
    }
}
