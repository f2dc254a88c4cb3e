using Microsoft.Extensions.DependencyInjection;
using IxveNor.Rechnungswesen.Business.OnPremise;
using IxveNor.Rechnungswesen.Repositories.OnPremise;

namespace IxveNor.Rechnungswesen.Modul.Rechnungswesen.Net
{
    /// <summary>
    /// Provides extension methods for IServiceCollection to register Rechnungswesen services.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Adds Rechnungswesen services (repositories and business logic) to the service collection.
        /// </summary>
        /// <param name="serviceCollection">The IServiceCollection to add services to.</param>
        /// <returns>The IServiceCollection so that additional calls can be chained.</returns>
        public static IServiceCollection AddRechnungswesen(this IServiceCollection serviceCollection)
        {
            // Repositories are registered before business services; both calls extend the same
            // collection and return it, so the caller gets back the instance it passed in and can
            // keep chaining registrations.
            return serviceCollection.AddRepositories().AddBusiness();
        }
    }
}
