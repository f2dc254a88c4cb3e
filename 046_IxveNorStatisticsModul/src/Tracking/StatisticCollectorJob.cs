/*
 * Quartz job that, on each run, saves statistics through the injected statistics manager and lets
 * the scheduler's cancellation token cancel that save.
 */
using Quartz;

using IxveNor.Statistics.Common.Tracking.Interfaces;

namespace IxveNor.Statistics.Modul.Tracking;

public class StatisticCollectorJob(IStatisticsManager statisticsManager) : IJob
{
    private IStatisticsManager StatisticsManager { get; } = statisticsManager;

    public Task Execute(IJobExecutionContext context)
    {
        // Returns the manager's task without awaiting it, so its completion or fault becomes the
        // job's result.
        return StatisticsManager.SaveStatisticsAsync(context.CancellationToken);
    }
}
