/*
 * Exposes the Mandant database name alongside the inherited Daten database name.
 */
namespace IxveNor.Abstractions
{
    public interface ICurrentMandantDatabaseNameProvider
        : IDatenDatabaseNameProvider
    {
        string MandantDatabaseName { get; }
    }
}
