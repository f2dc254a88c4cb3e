/*
 * Registers the Kostenrechnung module with dependency injection by chaining the business and
 * repository registrations onto one service collection.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Kostenrechnung.Business.OnPremise;
using IxveNor.Kostenrechnung.Repositories.OnPremise;

namespace IxveNor.Kostenrechnung.Modul.Rechnungswesen.Net;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Business registrations are added first, then repository registrations, and the result of the
    /// last call is returned.
    /// </summary>
    public static IServiceCollection AddKostenrechnung(this IServiceCollection services)
        => services.AddBusiness()
                    .AddRepositories();
}
