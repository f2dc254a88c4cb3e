/*
 * Adds a settable database name to the shared SQL Server connection settings.
 */
namespace IxveNor.Erp.Core {
    public class ConnectionParameter : SqlServerParameter, IConnectionParameter {
        public string DatabaseName { get; set; }
    }
}
