/*
 * Runs the statistics module against a SQL client that records each command and serves rows added
 * beforehand. Build registers AddStatistics with that client, a fixed DATEN database name and null
 * logging, then adds Quartz. Counts tracked through IStatisticsManager are saved as an encrypted
 * MERGE, either by the Quartz job or by a direct save. Merged reads the last command's parameters
 * back, decrypts them with StatisticEncryptor and deserializes the counts per route. Rows placed
 * in the client act as an entry that is already stored: a save adds to it, or deletes it when it
 * cannot be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.Abstractions;
using IxveNor.SqlClient.Framework;
using IxveNor.Statistics.Common.Core;
using IxveNor.Statistics.Common.Core.Models;
using IxveNor.Statistics.Common.Tracking.Interfaces;
using IxveNor.Statistics.Common.Tracking.Models;
using IxveNor.Statistics.Modul;
using IxveNor.Statistics.Modul.Tracking;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Quartz;
using SqlServer;
using Xunit;

namespace IxveNor.Tests.Net.StatisticsModul
{
    public class StatisticCollectorJobTests
    {
        private class DatenDatabaseNameProvider : IDatenDatabaseNameProvider
        {
            public string DatenDatabaseName => "DATEN";
        }

        private static ServiceProvider Build(SqlClientStandIn sqlClient)
        {
            var services = new ServiceCollection()
                .AddStatistics()
                .AddSingleton<ISqlClient>(sqlClient)
                .AddSingleton<IDatenDatabaseNameProvider, DatenDatabaseNameProvider>()
                .AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
            // AddQuartz supplies the ISchedulerFactory the first test schedules the job with.
            services.AddQuartz();
            return services.BuildServiceProvider();
        }

        // The last command is the MERGE: parameters are ini file, block, then Eintrag/Wert pairs.
        private static Dictionary<string, RouteStatistics> Merged(SqlClientStandIn sqlClient)
        {
            // Skip(2) drops ini file and block; the rest alternates entry name and value, so a
            // value sits right after its name. With ["Vector", v, "RouteStatistics", r],
            // IndexOf("Vector") is 0 and v is at 1.
            var values = sqlClient.Commands.Last().Parameters.Values.Skip(2).ToArray();
            var entry = new StatisticEntry
            {
                Vector = (string)values[Array.IndexOf(values, "Vector") + 1],
                RouteStatistics = (string)values[Array.IndexOf(values, "RouteStatistics") + 1],
            };
            // The decrypted text is JSON that maps each route to its statistics.
            return JsonSerializer.Deserialize<Dictionary<string, RouteStatistics>>(StatisticEncryptor.Decrypt(entry));
        }

        [Fact]
        public async Task QuartzRunOfTheJobSavesTheTrackedCountsEncrypted()
        {
            var sqlClient = new SqlClientStandIn();
            using var provider = Build(sqlClient);
            var manager = provider.GetRequiredService<IStatisticsManager>();
            // The manager resolves as one shared instance; the counts tracked on it are what the
            // job is expected to save.
            Assert.Same(manager, provider.GetRequiredService<IStatisticsManager>());
            manager.TrackStatistics("a");
            manager.TrackStatistics("a");
            manager.TrackStatistics("b");

            var scheduler = await provider.GetRequiredService<ISchedulerFactory>().GetScheduler();
            await scheduler.Start();
            await scheduler.ScheduleJob(JobBuilder.Create<StatisticCollectorJob>().Build(), TriggerBuilder.Create().StartNow().Build());
            // Polls every 50 ms, at most 200 times (about 10 s), until two commands have been
            // recorded; the last one is then checked to be the MERGE.
            for (var i = 0; i < 200 && sqlClient.Commands.Count < 2; i++)
            {
                await Task.Delay(50);
            }
            // Shutdown(true) waits for running jobs before the recorded commands are read.
            await scheduler.Shutdown(true);

            Assert.Contains("MERGE", sqlClient.Commands.Last().CommandText);
            var merged = Merged(sqlClient);
            Assert.Equal(2, merged["a"].CallCount);
            Assert.Equal(1, merged["b"].CallCount);
        }

        [Fact]
        public async Task SecondSaveAddsToTheStoredCounts()
        {
            var sqlClient = new SqlClientStandIn();
            // The rows hold the stored entry as entry name and value pairs, encrypted like a real
            // save, with a count of 2 for route a.
            var stored = StatisticEncryptor.Encrypt("{\"a\":{\"CallCount\":2}}");
            sqlClient.Rows.Add(new object[] { "Vector", stored.Vector });
            sqlClient.Rows.Add(new object[] { "RouteStatistics", stored.RouteStatistics });
            using var provider = Build(sqlClient);
            var manager = provider.GetRequiredService<IStatisticsManager>();
            manager.TrackStatistics("a");
            manager.TrackStatistics("c");

            // Saves directly, without the scheduler.
            await manager.SaveStatisticsAsync(CancellationToken.None);

            var merged = Merged(sqlClient);
            // 2 stored plus 1 tracked gives 3 for a; c was only tracked, so it has 1.
            Assert.Equal(3, merged["a"].CallCount);
            Assert.Equal(1, merged["c"].CallCount);
        }

        [Fact]
        public async Task UnreadableStoredEntryIsDeleted()
        {
            var sqlClient = new SqlClientStandIn();
            // The vector has 16 characters but RouteStatistics is not valid Base64, so the stored
            // entry cannot be decrypted.
            sqlClient.Rows.Add(new object[] { "Vector", "0123456789abcdef" });
            sqlClient.Rows.Add(new object[] { "RouteStatistics", "not base64!" });
            using var provider = Build(sqlClient);
            var manager = provider.GetRequiredService<IStatisticsManager>();
            manager.TrackStatistics("a");

            await manager.SaveStatisticsAsync(CancellationToken.None);

            var delete = sqlClient.Commands.Last();
            Assert.StartsWith("DELETE", delete.CommandText);
            // The delete targets ini file, block and entry name, in that order.
            Assert.Equal(new object[] { "DATEN.INI", "OAIdushiioiuhOASHDIu", "RouteStatistics" }, delete.Parameters.Values);
        }
    }
}
