/*
 * Checks that TableEntityDataTransferObject carries an entity's values, old values and state into
 * a fresh entity, both directly and after a Json.NET round trip. A row version comes back
 * unchanged unless its bytes differ. ObjectCacheInvalidator expires only the entries added through
 * it. TableMetaInformationList merges lists and reports extra-field columns.
 */
using System;
using System.Linq;
using System.Threading;
using IxveNor.Erp.Core;
using IxveNor.Erp.Core.BaseEntities;
using IxveNor.Erp.Core.Exceptions;
using Newtonsoft.Json;
using Xunit;

namespace IxveNor.Tests.ErpCore
{
    public class TransferAndCacheTests
    {
        /// <summary>
        /// A fresh Artikel, so every value and the state seen afterwards come from the transfer
        /// object alone.
        /// </summary>
        private static Artikel Fill(TableEntityDataTransferObject dto)
        {
            var target = new Artikel();
            dto.FillEntity(target);
            return target;
        }

        [Fact]
        public void TransferObjectCarriesValuesAndStateInMemoryAndThroughJson()
        {
            var schluessel = Guid.NewGuid();
            var source = new Artikel { Id = 4, Name = "Stift", Herkunft = Herkunft.Oesterreich, Menge = 3, Datum = new DateTime(2024, 3, 1), Schluessel = schluessel };
            EntityStateChanger.SetEntityAsLoaded(source);
            source.Name = "Heft";
            source.SetEntityStateDelete();
            var dto = new TableEntityDataTransferObject(source);
            // The enum travels as its mapped text, AT, not as its number.
            Assert.Equal("AT", dto.Properties.Single(p => p.Name == "Herkunft").NewValue);

            var json = JsonConvert.SerializeObject(dto);
            // The in-memory object and the one read back from JSON must give the same entity.
            foreach (var target in new[] { Fill(dto), Fill(JsonConvert.DeserializeObject<TableEntityDataTransferObject>(json)) })
            {
                Assert.Equal(EntityState.Delete, target.EntityState);
                Assert.Equal(Herkunft.Oesterreich, target.Herkunft);
                Assert.Equal(3, target.Menge);
                Assert.Equal(new DateTime(2024, 3, 1), target.Datum);
                Assert.Equal(schluessel, target.Schluessel);
                Assert.Equal("Heft", target.Name);
                // The old value survives the transfer, so the target still knows that Name
                // changed.
                Assert.Equal("Stift", target.ChangeTracker.GetOldOrDefaultValue("Name", ""));
            }

            // An entity that was never loaded stays New after the round trip.
            var created = JsonConvert.SerializeObject(new TableEntityDataTransferObject(new Artikel { Name = "Neu" }));
            var neu = Fill(JsonConvert.DeserializeObject<TableEntityDataTransferObject>(created));
            Assert.Equal(EntityState.New, neu.EntityState);
            Assert.Equal("Neu", neu.Name);
        }

        [Fact]
        public void UnchangedRowVersionComesBackUnchangedThroughJson()
        {
            var source = new Artikel { Id = 4, Name = "Stift", Ts = new byte[] { 0, 0, 0, 0, 0, 0, 7, 209 } };
            EntityStateChanger.SetEntityAsLoaded(source);
            // Equal row version bytes give an Unchanged entity with no changes at all.
            var unchanged = Fill(JsonConvert.DeserializeObject<TableEntityDataTransferObject>(JsonConvert.SerializeObject(new TableEntityDataTransferObject(source))));
            Assert.Equal(EntityState.Unchanged, unchanged.EntityState);
            Assert.Empty(unchanged.ChangeTracker.GetChanges(true));

            // Differing only in the last byte makes Ts the single change and the state Changed.
            source.Ts = new byte[] { 0, 0, 0, 0, 0, 0, 7, 210 };
            var changed = Fill(JsonConvert.DeserializeObject<TableEntityDataTransferObject>(JsonConvert.SerializeObject(new TableEntityDataTransferObject(source))));
            Assert.Equal(EntityState.Changed, changed.EntityState);
            Assert.Equal("Ts", Assert.Single(changed.ChangeTracker.GetChanges(true)).Name);
        }

        [Fact]
        public void CacheInvalidatorExpiresOnlyOldEntries()
        {
            var cache = new ObjectCache();
            // Entries added through the invalidator live 20 ms; after sleeping 60 ms, a is gone
            // from both the invalidator and the underlying cache, while "direkt", added to the
            // cache itself, remains.
            var shortLived = new ObjectCacheInvalidator(cache, TimeSpan.FromMilliseconds(20));
            shortLived.Add("a", 1);
            cache.Add("direkt", 2);
            Assert.True(shortLived.TryGet("a", out int value));
            Assert.Equal(1, value);
            Thread.Sleep(60);
            Assert.False(shortLived.HasKey("a"));
            Assert.False(cache.HasKey("a"));
            Assert.True(shortLived.HasKey("direkt"));
        }

        [Fact]
        public void MetaInformationListFindsExtraFieldColumnsAndMerges()
        {
            var artikel = new TableIdentifier("Daten", "Artikel");
            var list = new TableMetaInformationList();
            list.Add(artikel, new TableColumnInformation("Artikel", "Nummer", typeof(string), System.Data.SqlDbType.NVarChar, 20));
            var other = new TableMetaInformationList();
            // The differently cased identifier merges into the existing Artikel entry, so the
            // merged list has two tables, Artikel and Kunde, and _Farbe is reported as Artikel's
            // extra-field column.
            other.Add(new TableIdentifier("daten", "ARTIKEL"), new TableColumnInformation("Artikel", "_Farbe", typeof(string), System.Data.SqlDbType.NVarChar, 20));
            other.Add(new TableIdentifier("Daten", "Kunde"), new TableColumnInformation("Kunde", "Name", typeof(string), System.Data.SqlDbType.NVarChar, 40));

            Assert.False(list.GetHatExtraFieldColums(artikel));
            list.Add(other);

            Assert.True(list.GetHatExtraFieldColums(artikel));
            Assert.Equal(new[] { "_Farbe" }, list.GetExtraFieldColumns(artikel).Select(c => c.ColumnName));
            Assert.Equal(2, list.GetTableNames().Count());
            // An unknown table throws TableNotFoundException rather than giving no columns.
            Assert.Throws<TableNotFoundException>(() => list.GetColumnNames(new TableIdentifier("Daten", "Fehlt")));
        }
    }
}
