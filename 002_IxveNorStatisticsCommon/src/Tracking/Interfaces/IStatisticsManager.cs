/*
 * Contract with two steps: record a route string synchronously, then save statistics
 * asynchronously with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Statistics.Common.Tracking.Interfaces
{
    public interface IStatisticsManager
    {
        Task SaveStatisticsAsync(CancellationToken cancellationToken);
        void TrackStatistics(string route);
    }
}
