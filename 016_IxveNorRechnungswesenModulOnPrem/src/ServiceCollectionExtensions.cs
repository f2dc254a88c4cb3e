/*
 * Registers the business and repository services on an IServiceCollection through one extension
 * call, so a host sets up both layers together.
 */
using Microsoft.Extensions.DependencyInjection;

using IxveNor.Rechnungswesen.Business.OnPremise;
using IxveNor.Rechnungswesen.Repositories.OnPremise;

namespace IxveNor.Rechnungswesen.Modul.OnPremise;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddRechnungswesen(this IServiceCollection serviceCollection)
    {
        // Business services are added first, then repositories, and the chain's result is returned
        // so callers can keep chaining.
        return serviceCollection
            .AddBusiness()
            .AddRepositories();
    }
}
