/*
 * Wires the module into a dependency injection container by binding the manager's dependency
 * interface to its on-premise implementation, then chaining the repository and business
 * registrations.
 */
using Microsoft.Extensions.DependencyInjection;

using IxveNor.Waehrung.Business.OnPremise;
using IxveNor.Waehrung.Business.OnPremise.Tageskurse;
using IxveNor.Waehrung.Modul.OnPremise.Tageskurse;
using IxveNor.Waehrung.Repositories.OnPremise;

namespace IxveNor.Waehrung.Modul.OnPremise;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Register all services of this module.
    /// </summary>
    public static IServiceCollection AddWaehrung(this IServiceCollection services)
    {
        // The transient lifetime creates a new dependencies object on each resolution, and
        // returning the chain lets callers keep adding registrations.
        return services.AddTransient<OnPremiseTageskursManager.IDependencies, OnPremiseTageskursManagerDependencies>()
            .AddRepositories()
            .AddBusiness();
    }
}
