/*
 * Write side for the Jahr database name, kept apart from the read-only provider.
 */
namespace IxveNor.Abstractions
{
    public interface ICurrentJahrDatabaseNameProviderWriter
    {
        void UpdateCurrentJahr(string jahrDatabaseName);
    }
}
