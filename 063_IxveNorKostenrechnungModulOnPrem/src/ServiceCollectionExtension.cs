/*
 * Registers the module's business and repository services on an IServiceCollection with one
 * extension call.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Kostenrechnung.Business.OnPremise;
using IxveNor.Kostenrechnung.Repositories.OnPremise;

namespace IxveNor.Kostenrechnung.Modul.OnPremise
{
    public static class ServiceCollectionExtension
    {
        public static IServiceCollection AddKostenrechnung(this IServiceCollection services)
        {
            // Business services are added first, then repositories, and the returned collection
            // allows further chaining.
            return services
                .AddBusiness()
                .AddRepositories();
        }
    }
}
