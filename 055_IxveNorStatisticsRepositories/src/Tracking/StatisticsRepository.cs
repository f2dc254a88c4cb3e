/*
 * Merges per-route call counts into a statistics record stored encrypted in an INI-style entry of
 * the database named by the provider. SaveStatisticsAsync reads the stored entry, and GetData
 * decrypts and deserializes it into a route dictionary. The incoming counts are then added in, and
 * the result is re-serialized, encrypted and merged back. Any failure along the way deletes the
 * stored RouteStatistics value instead.
 */
using IxveNor.Abstractions;
using IxveNor.IniFiles;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.Statistics.Common.Core;
using IxveNor.Statistics.Common.Core.Models;
using IxveNor.Statistics.Common.Tracking.Interfaces;
using IxveNor.Statistics.Common.Tracking.Models;
using IxveNor.SqlClient.Framework;

namespace IxveNor.Statistics.Repositories.Tracking;

public class StatisticsRepository : IStatisticsRepository
{
	public StatisticsRepository(IDatenDatabaseNameProvider datenDatabaseNameProvider, ISqlClient sqlClient)
	{
		this.DatenDatabaseNameProvider = datenDatabaseNameProvider;
		this.SqlClient = sqlClient;
	}

	private IDatenDatabaseNameProvider DatenDatabaseNameProvider { get; }

    private ISqlClient SqlClient { get; }

    public async Task SaveStatisticsAsync(IDictionary<string, RouteStatistics> statistics, CancellationToken cancellationToken)
	{
		try
		{
			var encryptedEntry = await this.SqlClient.ReadIniFiles<StatisticEntry>(DatenDatabaseNameProvider.DatenDatabaseName, "DATEN.INI", "OAIdushiioiuhOASHDIu", cancellationToken);

			var data = this.GetData(encryptedEntry);

			foreach (var item in statistics)
			{
				// For a known route the counts are summed (stored 5 plus incoming 3 gives 8); an
				// unseen route is added as given.
				if (data.TryGetValue(item.Key, out var route))
				{
					route.CallCount += item.Value.CallCount;
				}
				else
				{
					data.Add(item.Key, item.Value);
				}
			}

			encryptedEntry = StatisticEncryptor.Encrypt(JsonSerializer.Serialize(data));
			await this.SqlClient.MergeIniFiles(DatenDatabaseNameProvider.DatenDatabaseName, "DATEN.INI", "OAIdushiioiuhOASHDIu", encryptedEntry, cancellationToken);
		}
		catch { 
			// Any exception lands here, including unreadable JSON thrown from GetData, and removes
			// the RouteStatistics value, so the next save starts from an empty dictionary.
			await this.SqlClient.DeleteIniFilesEntry(DatenDatabaseNameProvider.DatenDatabaseName, "DATEN.INI", "OAIdushiioiuhOASHDIu", "RouteStatistics", cancellationToken);
		}
	}

	/// <summary>
	/// Returns an empty dictionary when the stored value is empty, fails to decrypt, or
	/// deserializes to null.
	/// </summary>
	private Dictionary<string, RouteStatistics> GetData(StatisticEntry entry)
	{
		if (string.IsNullOrEmpty(entry.RouteStatistics))
		{
			return new Dictionary<string, RouteStatistics>();
		}

		var plain = StatisticEncryptor.Decrypt(entry);
		if (plain is null)
		{
			return new Dictionary<string, RouteStatistics>();
		}

		return JsonSerializer.Deserialize<Dictionary<string, RouteStatistics>>(plain) ?? new Dictionary<string, RouteStatistics>();
	}
}
