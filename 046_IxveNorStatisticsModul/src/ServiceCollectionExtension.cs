/*
 * Registers the statistics module in one chained call: business and repository services come from
 * their own extension methods, and the collector job is added as transient, so each resolve yields
 * a new instance.
 */
using Microsoft.Extensions.DependencyInjection;

using IxveNor.Statistics.Business;
using IxveNor.Statistics.Modul.Tracking;
using IxveNor.Statistics.Repositories;

namespace IxveNor.Statistics.Modul;

public static class ServiceCollectionExtension
{
    public static IServiceCollection AddStatistics(this IServiceCollection services) =>
        services
            .AddBusiness()
            .AddRepositories()
            .AddTransient<StatisticCollectorJob>();
}
