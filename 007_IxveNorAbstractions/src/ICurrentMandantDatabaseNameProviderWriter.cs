/*
 * Write side for the Mandant database name, kept apart from the read-only provider.
 */
namespace IxveNor.Abstractions
{
    public interface ICurrentMandantDatabaseNameProviderWriter
    {
        void UpdateCurrentMandant(string mandantDatabaseName);
    }
}
