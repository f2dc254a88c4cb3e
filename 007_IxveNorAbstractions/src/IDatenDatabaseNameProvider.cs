/*
 * Base provider for the Daten database name, inherited by the Mandant, Jahr and Vorjahr providers.
 */
namespace IxveNor.Abstractions
{
    public interface IDatenDatabaseNameProvider
    {
        string DatenDatabaseName { get; }
    }
}
