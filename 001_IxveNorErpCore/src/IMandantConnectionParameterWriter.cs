/*
 * Allows the Mandant database name of a connection to be replaced.
 */
namespace IxveNor.Erp.Core
{
	public interface IMandantConnectionParameterWriter
    {
		void UpdateMandantDatabase(string mandantDatabaseName);
	}
}
