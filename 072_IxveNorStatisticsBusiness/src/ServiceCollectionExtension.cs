using Microsoft.Extensions.DependencyInjection;

using IxveNor.Statistics.Business.Tracking;
using IxveNor.Statistics.Common.Tracking.Interfaces;

namespace IxveNor.Statistics.Business;

public static class ServiceCollectionExtension
{
    /// <summary>
    /// Registers the manager as singleton: the collector job is transient, the counts must outlive it.
    /// </summary>
    public static IServiceCollection AddBusiness(this IServiceCollection services) =>
        services.AddSingleton<IStatisticsManager, StatisticsManager>();
}
