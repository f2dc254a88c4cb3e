/*
 * Registers the validator, the repositories and the client on a service collection, returning it
 * for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Finanzbuchhaltung.Business.OnPremise;
using IxveNor.Finanzbuchhaltung.Repositories.OnPremise;

namespace IxveNor.Finanzbuchhaltung.Modul.Rechnungswesen.Net;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddFinanzbuchhaltung(this IServiceCollection services)
    {
        services.AddValidator();
        services.AddRepositories();
        // A singleton works here because the client opens a new scope on each call.
        services.AddSingleton<FinanzbuchhaltungClient>();
        return services;
    }
}
