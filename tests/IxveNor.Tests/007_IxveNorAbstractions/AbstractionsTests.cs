/*
 * Checks the mappings in IxveNor.Abstractions. ApplicationKey converts to a program class and a
 * database application name and back again, and DatabaseType is derived from database names along
 * with its year rules. The file also covers MandantenLand parsing and storage round trips,
 * equality of MultiDatabaseIdentifier across letter case, and ResourceWriteLockPool, which lets
 * only one holder per key in at a time while other keys stay free.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.Abstractions;
using IxveNor.Abstractions.Types;
using IxveNor.Benutzerverwaltung.Core.Common;
using Xunit;

namespace IxveNor.Tests.Abstractions
{
    public class AbstractionsTests
    {
        [Fact]
        public void ApplicationKeyMapsProgrammKlasseAndDatabaseNames()
        {
            Assert.Equal("FAKT", ApplicationKey.Shopware.GetProgrammKlasse());
            Assert.Equal("KASSE", ApplicationKey.Kassenbuch.GetProgrammKlasse());
            // A key without a program class throws instead of returning null.
            Assert.Throws<ArgumentOutOfRangeException>(() => ApplicationKey.Crm.GetProgrammKlasse());
            // Mono hands enum arrays to xunit as Int32 items, so the lists are compared as text.
            Assert.Equal("Lohn,ComLohn", string.Join(",", ApplicationKeyExtension.FromProgrammKlasse("lohnch")));
            // An unknown program class gives an empty sequence, not an exception.
            Assert.Empty(ApplicationKeyExtension.FromProgrammKlasse("XYZ"));

            Assert.Equal("Erp", ApplicationKey.Warenwirtschaft.ToDatabaseApplicationName());
            Assert.Equal("Kassen", ApplicationKey.Kassenbuch.ToDatabaseApplicationName());
            // The round trip succeeds for every enum member, so each key must map to a distinct
            // database name.
            foreach (ApplicationKey key in Enum.GetValues(typeof(ApplicationKey)))
            {
                Assert.Equal(key, ApplicationKeyExtension.FromDatabaseApplicationName(key.ToDatabaseApplicationName()));
            }
            // An unknown database application name falls back to Server instead of failing.
            Assert.Equal(ApplicationKey.Server, ApplicationKeyExtension.FromDatabaseApplicationName("Unbekannt"));

            // One database name can belong to more than one application.
            Assert.Equal("Lohn,ComLohn", string.Join(",", ApplicationKeyExtension.GetApplicationsForDatabaseName("SL_LCH1")));
        }

        /// <summary>
        /// The cases show that name matching ignores case. A "-year" suffix turns a Mandant type
        /// into its Jahr type, while Daten stays Daten with a suffix.
        /// </summary>
        [Theory]
        [InlineData("SL_DATEN", DatabaseType.Daten)]
        [InlineData("sl_daten-2024", DatabaseType.Daten)]
        [InlineData("SL_MAND1", DatabaseType.StandardMandant)]
        [InlineData("SL_MAND1-2023", DatabaseType.StandardJahr)]
        [InlineData("SL_LCH1", DatabaseType.LohnChMandant)]
        [InlineData("SL_LCH1-2023", DatabaseType.LohnChJahr)]
        [InlineData("SL_AM1", DatabaseType.ArtikelmanagerMandant)]
        public void DatabaseTypeFromDatabaseName(string name, DatabaseType expected)
        {
            Assert.Equal(expected, DatabaseTypeExtensions.GetDatabaseTypeFromDatabaseName(name));
        }

        [Fact]
        public void DatabaseTypeYearRules()
        {
            // Mandant types with years map to their Jahr counterpart; ArtikelmanagerMandant has
            // none and throws.
            Assert.Equal(DatabaseType.LohnChJahr, DatabaseType.LohnChMandant.EntsprechendesJahr());
            Assert.False(DatabaseType.ArtikelmanagerMandant.IsMandantMitJahr());
            Assert.Throws<ArgumentOutOfRangeException>(() => DatabaseType.ArtikelmanagerMandant.EntsprechendesJahr());
            // Unlike ApplicationKeyExtension, an unknown program class gives null here.
            Assert.Null(DatabaseTypeExtensions.FromProgrammKlasse("XYZ"));
        }

        [Fact]
        public void MandantenLandParsesAndStores()
        {
            // Parse accepts lower-case input and single-letter codes.
            Assert.Equal(MandantenLand.Deutschland, MandantenLandExtensions.Parse("de"));
            Assert.Equal(MandantenLand.Oesterreich, MandantenLandExtensions.Parse("A"));
            Assert.True(MandantenLandExtensions.TryParse("ch", out var schweiz));
            Assert.Equal(MandantenLand.Schweiz, schweiz);
            // Input is not trimmed, so a leading space fails; the out value is then null.
            Assert.False(MandantenLandExtensions.TryParse(" CH", out var none));
            Assert.Null(none);
            Assert.Throws<ArgumentOutOfRangeException>(() => MandantenLandExtensions.Parse("FR"));
            // With null input, Parse returns the given default instead of throwing.
            Assert.Equal(MandantenLand.Schweiz, MandantenLandExtensions.Parse(null, MandantenLand.Schweiz));

            // ToStorageValue and Parse round-trip for every member.
            foreach (MandantenLand land in Enum.GetValues(typeof(MandantenLand)))
            {
                Assert.Equal(land, MandantenLandExtensions.Parse(land.ToStorageValue()));
            }
        }

        [Fact]
        public void MultiDatabaseIdentifierFindsKeyInOtherLetterCase()
        {
            // HashSet lookup uses GetHashCode before Equals, so both must ignore case for the
            // differently cased key to be found.
            var bekannt = new HashSet<MultiDatabaseIdentifier>
            {
                new MultiDatabaseIdentifier { DatenDatabaseName = "IxveNorDaten", MandantDatabaseName = "Mandant_M01", JahrDatabaseName = "Jahr_2024" }
            };

            Assert.Contains(new MultiDatabaseIdentifier { DatenDatabaseName = "IXVENORDATEN", MandantDatabaseName = "mandant_m01", JahrDatabaseName = "JAHR_2024" }, bekannt);
        }

        [Fact]
        public async Task ResourceWriteLockPoolSerialisesUsersOfOneResource()
        {
            var pool = new ResourceWriteLockPool<string>();

            var first = await pool.AcquireAsync("Benutzer1");
            // Not awaited: this waits because Benutzer1 is still held by first.
            var second = pool.AcquireAsync("Benutzer1");
            // A different key is granted at once while Benutzer1 is held.
            var other = await pool.AcquireAsync("Benutzer2");
            // Gives the waiting request time to finish if the lock did not hold it back.
            await Task.Delay(50);
            Assert.False(second.IsCompleted);

            // Releasing first lets second complete; both are then released.
            first.Dispose();
            (await second).Dispose();
            other.Dispose();

            using var cts = new CancellationTokenSource();
            var held = await pool.AcquireAsync("Benutzer1");
            var waiting = pool.AcquireAsync("Benutzer1", cts.Token);
            // Cancelling a waiter fails it with an OperationCanceledException and must not leave
            // the key taken.
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => waiting);
            held.Dispose();
            (await pool.AcquireAsync("Benutzer1")).Dispose();
        }
    }
}
