/*
 * Registers Verschlüsselung for IVerschlüsselung as transient, so each resolution gets a new
 * instance that still shares the static key.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.EDI.Core.Kryptografie;

namespace IxveNor.EDI.Core;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddEDICore(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IVerschlüsselung, Verschlüsselung>();
        
        return serviceCollection;
    }
}
