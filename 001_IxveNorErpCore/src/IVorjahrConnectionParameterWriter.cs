/*
 * Allows the Jahr database name of a previous-year connection to be replaced.
 */
namespace IxveNor.Erp.Core
{
	public interface IVorjahrConnectionParameterWriter
    {
		void UpdateJahrDatabase(string jahrDatabaseName);
	}
}
