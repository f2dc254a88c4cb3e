/*
 * Registers the journal manager and repository as transient services for callers of AddJournal.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.DependencyInjection;
using IxveNor.SqlClient.Framework;

namespace IxveNor.Journal
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddJournal(this IServiceCollection serviceCollection)
        {
            // ISqlClient, which JournalRepository needs, is not registered here and must come from
            // elsewhere.
            serviceCollection.RequireExternalService<ISqlClient>(nameof(AddJournal));

            return serviceCollection.AddTransient<IJournalManager, JournalManager>()
                                    .AddTransient<IJournalRepository, JournalRepository>();
        }
    }
}
