/*
 * Counts calls per route in memory and hands them to the repository in batches. Both methods share
 * one lock, so saving swaps in a fresh dictionary atomically and no call is lost or counted twice.
 */
using IxveNor.Statistics.Common.Tracking.Interfaces;
using IxveNor.Statistics.Common.Tracking.Models;

namespace IxveNor.Statistics.Business.Tracking;

public class StatisticsManager(IStatisticsRepository statisticsRepository) : IStatisticsManager
{
    private readonly object sync = new();

    private Dictionary<string, RouteStatistics> statistics = new();

    private IStatisticsRepository StatisticsRepository { get; } = statisticsRepository;

    public void TrackStatistics(string route)
    {
        lock (sync)
        {
            // Routes are compared ordinally and case-sensitively, so "/a" and "/A" are counted
            // apart.
            if (!statistics.TryGetValue(route, out var routeStatistics))
            {
                routeStatistics = new RouteStatistics();
                statistics.Add(route, routeStatistics);
            }
            routeStatistics.CallCount++;
        }
    }

    /// <summary>
    /// Hands the counts so far to the repository and starts counting afresh.
    /// </summary>
    public Task SaveStatisticsAsync(CancellationToken cancellationToken)
    {
        Dictionary<string, RouteStatistics> collected;
        lock (sync)
        {
            collected = statistics;
            statistics = new Dictionary<string, RouteStatistics>();
        }
        // Saving runs outside the lock, so counting continues in the meantime.
        return StatisticsRepository.SaveStatisticsAsync(collected, cancellationToken);
    }
}
