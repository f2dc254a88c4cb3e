/*
 * Registers StatisticsRepository as the IStatisticsRepository implementation, transient, so each
 * resolution gets a new instance.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Statistics.Common.Tracking.Interfaces;
using IxveNor.Statistics.Repositories.Tracking;

namespace IxveNor.Statistics.Repositories;

public static class ServiceCollectionExtension
{
	public static IServiceCollection AddRepositories(this IServiceCollection services)
	{
		return services.AddTransient<IStatisticsRepository, StatisticsRepository>();
	}
}
