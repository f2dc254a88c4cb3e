/*
 * Per-key value in the repository's dictionary, holding one mutable integer count.
 */
namespace IxveNor.Statistics.Common.Tracking.Models
{
    public class RouteStatistics
    {
        public int CallCount { get; set; }
    }
}
