/*
 * Identifies a table by database and table name, with equality and hashing that ignore case and
 * treat a null database as empty. Instances can therefore serve as dictionary keys regardless of
 * how the names were cased.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IxveNor.Erp.Core {
    [DebuggerDisplay("{Database}.dbo.{TableName}")]
    public class TableIdentifier {
        public TableIdentifier(string database, string tablename) {
            Database = database;
            // Only the table name is required, and the database may be null.
            TableName = tablename ?? throw new ArgumentNullException(nameof(tablename));
        }

        public string Database { get; }
        public string TableName { get; }

        public override bool Equals(object obj) {
            var tableId = obj as TableIdentifier;

            if ((object)tableId != null) {
                // Example: ("Erp", "Orders") equals ("ERP", "orders"), and (null, "T") equals ("",
                // "T").
                if (string.Equals(tableId.TableName ?? string.Empty, TableName ?? string.Empty, StringComparison.OrdinalIgnoreCase)) {
                    return string.Equals(tableId.Database ?? string.Empty, Database ?? string.Empty, StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }

        public override int GetHashCode() {
            var hashCode = 1541553396;
            // Hashes use the same case-insensitive comparer and null-as-empty rule as Equals, so
            // equal identifiers always get equal hash codes.
            hashCode = hashCode * -1521134295 + StringComparer.OrdinalIgnoreCase.GetHashCode(Database ?? string.Empty);
            hashCode = hashCode * -1521134295 + StringComparer.OrdinalIgnoreCase.GetHashCode(TableName ?? string.Empty);
            return hashCode;
        }

        public static bool operator ==(TableIdentifier left, TableIdentifier right) {
            // EqualityComparer.Default handles nulls: two null references are equal, and a null
            // never equals an instance.
            return EqualityComparer<TableIdentifier>.Default.Equals(left, right);
        }

        public static bool operator !=(TableIdentifier left, TableIdentifier right) {
            return !(left == right);
        }
    }
}
