/*
 * Write side for the Vorjahr database name, kept apart from the read-only provider.
 */
namespace IxveNor.Abstractions
{
    public interface ICurrentVorjahrDatabaseNameProviderWriter
    {
        void UpdateCurrentVorjahr(string vorjahrDatabaseName);
    }
}
