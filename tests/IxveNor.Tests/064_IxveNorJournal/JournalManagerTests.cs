/*
 * Tests that the journal manager, registered through AddJournal over an ISqlClient, sends the
 * deletion of a batch journal as one parameterised SQL command. They also check that AddJournal
 * refuses a container that has no ISqlClient.
 */
using System;
using System.Linq;
using System.Threading;
using IxveNor.DependencyInjection;
using IxveNor.Journal;
using IxveNor.SqlClient.Framework;
using Microsoft.Extensions.DependencyInjection;
using SqlServer;
using Xunit;

namespace IxveNor.Tests.Journal
{
    public class JournalManagerTests
    {
        /// <summary>
        /// Registers the given SqlClientStandIn as the ISqlClient and runs the deletion for client
        /// "MANDANT01" and batch 17. It then returns the client so its recorded Commands can be
        /// read. Wait blocks until the task is done.
        /// </summary>
        private static SqlClientStandIn DeleteStapelJournal(int? satz)
        {
            var sqlClient = new SqlClientStandIn();
            var provider = new ServiceCollection().AddSingleton<ISqlClient>(sqlClient).AddJournal().BuildServiceProvider();

            provider.GetRequiredService<IJournalManager>().DeleteStapelJournalAsync("MANDANT01", 17, satz, CancellationToken.None).Wait();

            return sqlClient;
        }

        [Fact]
        public void DeleteStapelJournalBuildsOneParameterisedBatch()
        {
            // Assert.Single fails unless all deletes went out in exactly one command.
            var command = Assert.Single(DeleteStapelJournal(3).Commands);
            var text = command.CommandText;

            Assert.Contains("INNER JOIN [MANDANT01].[dbo].[STAPELP] so", text);
            foreach (var delete in new[] { "DELETE jl", "DELETE d", "DELETE j", "DELETE vt", "DELETE ym", "DELETE yj" })
            {
                Assert.Contains(delete + Environment.NewLine, text);
            }
            // The affected journal ids are collected into @delJournal before the first delete uses
            // them.
            Assert.True(text.IndexOf("INSERT INTO @delJournal") < text.IndexOf("DELETE jl"));
            Assert.True(text.IndexOf("DELETE ym") < text.IndexOf("DELETE yj"));
            Assert.Contains("AND so.Satz = @", text);
            // Batch number 17 reaches the SQL only as a parameter, never as literal text.
            Assert.DoesNotContain("17", text);

            var values = command.Parameters.Values.ToList();
            // Each of "SO", 17 and 3 is bound twice.
            Assert.Equal(2, values.Count(v => Equals(v, "SO")));
            Assert.Equal(2, values.Count(v => Equals(v, 17)));
            Assert.Equal(2, values.Count(v => Equals(v, 3)));
            Assert.Contains(Guid.Parse("5FB256E5-85BE-4299-81BD-78B936DEA81D"), values);
            // Every bound parameter is named in the command text.
            foreach (var name in command.Parameters.Keys)
            {
                Assert.Contains(name, text);
            }
        }

        [Fact]
        public void DeleteStapelJournalWithoutSatzLeavesRecordConditionOut()
        {
            // With a null Satz, only the batch condition remains.
            var command = Assert.Single(DeleteStapelJournal(null).Commands);

            Assert.DoesNotContain("so.Satz", command.CommandText);
            Assert.Contains("AND so.Stapel = @", command.CommandText);
        }

        [Fact]
        public void AddJournalWithoutSqlClientThrows()
        {
            // AddJournal throws at registration time, not when the manager is resolved.
            var exception = Assert.Throws<MissingExternalServiceException>(() => new ServiceCollection().AddJournal());

            Assert.Equal(typeof(ISqlClient), exception.ServiceType);
        }
    }
}
