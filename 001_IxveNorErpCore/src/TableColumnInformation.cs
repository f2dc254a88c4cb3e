/*
 * Describes one table column: its table, its name, the .NET type and SQL type, and its length.
 */
using System.Data;

namespace IxveNor.Erp.Core {
    public class TableColumnInformation {
        public TableColumnInformation(string tableName, string columnName, System.Type type, SqlDbType databaseType, int length) {
            TableName = tableName;
            ColumnName = columnName;
            Type = type;
            DatabaseType = databaseType;
            Length = length;
        }

        public string TableName { get; }
        public string ColumnName { get; }
        public System.Type Type { get; }
        public SqlDbType DatabaseType { get; }
        public int Length { get; }

        /// <summary>
        /// A column counts as an extra field when its name starts with an underscore, for example
        /// "_Note".
        /// </summary>
        public bool IsExtraField => ColumnName.StartsWith("_");
    }
}
