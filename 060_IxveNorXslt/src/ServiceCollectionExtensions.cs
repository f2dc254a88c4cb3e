namespace IxveNor.Xslt
{
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// Service collection extensions class.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the <see cref="XsltProcessor"/> implementation.
        /// </summary>
        /// <param name="serviceCollection">The service collection.</param>
        /// <returns>Service collection with <see cref="XsltProcessor"/> implementation registered.</returns>
        public static IServiceCollection AddXsltTools(this IServiceCollection serviceCollection)
        {
            // Transient lifetime gives each resolve a new processor; it keeps no state between
            // calls, so sharing one would also work.
            serviceCollection.AddTransient<XsltProcessor>();

            // Returning the same collection lets registrations be chained.
            return serviceCollection;
        }
    }
}
