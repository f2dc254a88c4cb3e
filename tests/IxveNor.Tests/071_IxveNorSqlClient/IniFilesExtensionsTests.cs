/*
 * Exercises the IniFiles extension methods on SqlClientStandIn: each test makes one call and
 * asserts on the recorded Commands, checking the SQL text and the order of parameter values, while
 * the read test first adds Rows for the call to map.
 */
using System.Linq;
using System.Threading;
using IxveNor.IniFiles;
using SqlServer;
using Xunit;

namespace IxveNor.Tests.SqlClient
{
    public class IniFilesExtensionsTests
    {
        public class Eintraege
        {
            public string Vector { get; set; }
            public string RouteStatistics { get; set; }
            public int Anzahl { get; set; }
        }

        [Fact]
        public void MergeIniFilesWritesOneParameterisedStatementPerProperty()
        {
            var sqlClient = new SqlClientStandIn();

            // The apostrophe in v'1 checks that the value reaches the command only as a parameter,
            // not inside the SQL text.
            sqlClient.MergeIniFiles("DATEN", "DATEN.INI", "BLOCK", new Eintraege { Vector = "v'1", RouteStatistics = "r", Anzahl = 4 }, CancellationToken.None).Wait();

            var command = Assert.Single(sqlClient.Commands);
            Assert.Equal(3, command.CommandText.Split('\n').Count(l => l.StartsWith("MERGE [DATEN].[dbo].[IniFiles]")));
            Assert.DoesNotContain("v'1", command.CommandText);
            // Parameter order is file, block, then one name and value pair per property in
            // declaration order; Anzahl 4 is passed as the string 4.
            Assert.Equal(new object[] { "DATEN.INI", "BLOCK", "Vector", "v'1", "RouteStatistics", "r", "Anzahl", "4" }, command.Parameters.Values.ToArray());
        }

        [Fact]
        public void ReadIniFilesMapsRowsOrGivesNewInstance()
        {
            var sqlClient = new SqlClientStandIn();
            // VECTOR differs from Vector only in case yet is mapped, the text 7 becomes the int 7,
            // and Unbekannt has no matching property and is skipped.
            sqlClient.Rows.Add(new object[] { "VECTOR", "abc" });
            sqlClient.Rows.Add(new object[] { "Anzahl", "7" });
            sqlClient.Rows.Add(new object[] { "Unbekannt", "x" });

            var gelesen = sqlClient.ReadIniFiles<Eintraege>("DATEN", "DATEN.INI", "BLOCK", CancellationToken.None).Result;

            Assert.Equal("abc", gelesen.Vector);
            Assert.Equal(7, gelesen.Anzahl);
            Assert.Null(gelesen.RouteStatistics);
            Assert.Contains("FROM [DATEN].[dbo].[IniFiles] i", sqlClient.Commands[0].CommandText);
            Assert.Equal(new object[] { "DATEN.INI", "BLOCK" }, sqlClient.Commands[0].Parameters.Values.ToArray());

            // With no rows the call still returns a new instance whose properties keep their
            // defaults.
            var leer = new SqlClientStandIn().ReadIniFiles<Eintraege>("DATEN", "DATEN.INI", "BLOCK", CancellationToken.None).Result;
            Assert.NotNull(leer);
            Assert.Null(leer.Vector);
        }

        [Fact]
        public void DeleteIniFilesEntryDeletesOneEntry()
        {
            var sqlClient = new SqlClientStandIn();

            sqlClient.DeleteIniFilesEntry("DATEN", "DATEN.INI", "BLOCK", "RouteStatistics", CancellationToken.None).Wait();

            var command = Assert.Single(sqlClient.Commands);
            Assert.StartsWith("DELETE i", command.CommandText);
            // The entry name is the third parameter, @p2, after file and block.
            Assert.Contains("AND i.Eintrag = @p2", command.CommandText);
            Assert.Equal(new object[] { "DATEN.INI", "BLOCK", "RouteStatistics" }, command.Parameters.Values.ToArray());
        }
    }
}
