/*
 * Registers the currency services by binding the daily-rate manager's dependency interface to the
 * local implementation, then chaining the repository and business registrations.
 */
using Microsoft.Extensions.DependencyInjection;

using IxveNor.Waehrung.Business.OnPremise;
using IxveNor.Waehrung.Business.OnPremise.Tageskurse;
using IxveNor.Waehrung.Modul.Rechnungswesen.Net.Tageskurse;
using IxveNor.Waehrung.Repositories.OnPremise;

namespace IxveNor.Waehrung.Modul.Rechnungswesen.Net;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddWaehrung(
        this IServiceCollection services)
    {
        // Transient, so each resolution gets a new instance; the collection is returned for
        // further chaining.
        return services
            .AddTransient<
                OnPremiseTageskursManager.IDependencies,
                OnPremiseTageskursManagerDependencies>()
            .AddRepositories()
            .AddBusiness();
    }
}
