/*
 * Connection settings for the Daten database. Its name is fixed at construction and is also
 * reported as DatabaseName.
 */
namespace IxveNor.Erp.Core {
    public class DatenConnectionParameter : SqlServerParameter, IDatenConnectionParameter {
        public DatenConnectionParameter(string datenDatabaseName) {
            DatenDatabaseName = datenDatabaseName;
        }

        public string DatabaseName => DatenDatabaseName;
        public string DatenDatabaseName { get; }
    }
}
