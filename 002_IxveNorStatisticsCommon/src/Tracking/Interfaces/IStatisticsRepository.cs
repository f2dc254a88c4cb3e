/*
 * Contract for persisting a dictionary of RouteStatistics keyed by string, asynchronously and
 * cancellable through the given token.
 */
using IxveNor.Statistics.Common.Tracking.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Statistics.Common.Tracking.Interfaces
{
    public interface IStatisticsRepository
    {
        Task SaveStatisticsAsync(IDictionary<string, RouteStatistics> statistics, CancellationToken cancellationToken);
    }
}
