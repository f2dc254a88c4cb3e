/*
 * Adds the Jahr database name to the Mandant and Daten names it inherits.
 */
namespace IxveNor.Abstractions
{
    public interface ICurrentJahrDatabaseNameProvider
        : ICurrentMandantDatabaseNameProvider,
          IDatenDatabaseNameProvider
    {
        string JahrDatabaseName { get; }
    }
}
