/*
 * Registers the reader services: a new XmlRepository per resolution and one shared
 * StandardXmlContentProvider. IXmlLocator is not registered here; it is declared as a service the
 * application must add itself.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.DependencyInjection;

namespace IxveNor.StandardXmlReader
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddStandardXmlReader(this IServiceCollection serviceCollection)
        {
            // Dienste
            serviceCollection.AddTransient<IXmlRepository, XmlRepository>();
            // As a singleton, the provider keeps the XmlRepository it received and its cached
            // Standard.xml data for the container's lifetime.
            serviceCollection.AddSingleton<IStandardXmlContentProvider, StandardXmlContentProvider>();

            // Benötigte Dienste
            serviceCollection.RequireExternalService<IXmlLocator>(nameof(AddStandardXmlReader));

            return serviceCollection;
        }
    }
}
