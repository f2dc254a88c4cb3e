/*
 * Adds the Vorjahr name, so one implementation supplies the Daten, Mandant, Jahr and Vorjahr
 * database names.
 */
namespace IxveNor.Abstractions
{
    public interface ICurrentVorjahrDatabaseNameProvider
        : ICurrentJahrDatabaseNameProvider,
          ICurrentMandantDatabaseNameProvider,
          IDatenDatabaseNameProvider
    {
        string VorjahrDatabaseName { get; }
    }
}
