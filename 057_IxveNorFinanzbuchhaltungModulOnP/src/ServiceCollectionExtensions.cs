/*
 * Registers the module's services on a dependency injection service collection by adding the
 * business registrations, then the repository registrations.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Finanzbuchhaltung.Business.OnPremise;
using IxveNor.Finanzbuchhaltung.Repositories.OnPremise;

namespace IxveNor.Finanzbuchhaltung.Modul.OnPremise
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddFinanzbuchhaltung(this IServiceCollection serviceCollection)
        {
            // Each call's returned collection is reassigned and used by the next call.
            serviceCollection = serviceCollection.AddBusiness();
            serviceCollection = serviceCollection.AddRepositories();

            // Returning the collection lets callers chain further registrations.
            return serviceCollection;
        }
    }
}
