/*
 * Registers the on-premise cost accounting business services with the dependency injection
 * container, mapping each interface from the common layer to its implementation here.
 */
using Microsoft.Extensions.DependencyInjection;

namespace IxveNor.Kostenrechnung.Business.OnPremise;

public static class ServiceCollectionExtension
{
    public static IServiceCollection AddBusiness(this IServiceCollection services)
    {
        // Every mapping is transient, so each resolution creates a new instance. Returning the
        // collection lets the caller chain further registrations.
        return services.AddTransient<Common.OnPremise.Einstellungen.Interfaces.IKosteneinstellungenManager, Einstellungen.KosteneinstellungenManager>()
            .AddTransient<Common.Buchkostenschema.Interfaces.IBuchkostenSchemaAuswerten, Buchkostenschema.BuchkostenSchemaAuswerten>()
            .AddTransient<Common.Kostenarten.Interfaces.IKostenartenManager, Kostenarten.KostenartenManager>()
            .AddTransient<Common.Kostenstellen.Interfaces.IKostenstellenManager, Kostenstellen.KostenstellenManager>()
            .AddTransient<Common.Kostentraeger.Interfaces.IKostentraegerManager, Kostentraeger.KostentraegerManager>();
    }
}
