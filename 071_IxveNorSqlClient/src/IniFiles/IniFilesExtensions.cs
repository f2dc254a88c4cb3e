/*
 * Maps a settings object onto rows of the ini table and back through ISqlClient, one Eintrag per
 * public read-write property. Reading converts each Wert into the matching property type with the
 * invariant culture; writing turns each property into invariant text and sends one MERGE per
 * property in a single command; deleting removes a single entry. Names and values always travel as
 * parameters; only the database and table names are placed in the text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.SqlClient.Command;
using IxveNor.SqlClient.Framework;

namespace IxveNor.IniFiles
{
    /// <summary>
    /// Reads and writes one block of the ini table [db].[dbo].[IniFiles] (IniFileName, Block,
    /// Eintrag, Wert): each public property of T is one Eintrag, its value the Wert.
    /// </summary>
    public static class IniFilesExtensions
    {
        private const string IniFilesTable = "IniFiles";

        /// <summary>
        /// Entries without a property of that name are ignored; a block without rows gives new T().
        /// </summary>
        public static async Task<T> ReadIniFiles<T>(this ISqlClient sqlClient, string databaseName, string iniFileName, string block, CancellationToken cancellationToken) where T : new()
        {
            var rows = await sqlClient.ExecuteQueryAsync(b =>
            {
                b.AddLine("SELECT i.Eintrag, i.Wert");
                b.From(databaseName, IniFilesTable, "i");
                b.Where("i.IniFileName = " + b[iniFileName]);
                b.AddLine("AND i.Block = " + b[block]);
            }, cancellationToken).ConfigureAwait(false);

            var result = new T();
            var properties = Properties<T>();
            foreach (var row in rows)
            {
                var property = properties.FirstOrDefault(p => string.Equals(p.Name, row[0] as string, StringComparison.OrdinalIgnoreCase));
                // A NULL Wert keeps the default that new T() gave; when an Eintrag appears twice,
                // the row read last wins.
                if (property != null && row[1] != null && row[1] != DBNull.Value)
                {
                    // Convert.ChangeType cannot target Nullable<T>, so an int? property converts
                    // to int: Wert "42" gives 42. A Wert that cannot be parsed throws, and the
                    // read fails.
                    var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(result, Convert.ChangeType(row[1], type, CultureInfo.InvariantCulture));
                }
            }

            return result;
        }

        /// <summary>
        /// Writes every property of entry as its own Eintrag: updated where it exists, else
        /// inserted.
        /// </summary>
        public static Task MergeIniFiles<T>(this ISqlClient sqlClient, string databaseName, string iniFileName, string block, T entry, CancellationToken cancellationToken)
        {
            return sqlClient.ExecuteNonQueryAsync(b =>
            {
                // File and block take one parameter each, shared by all MERGEs: with two
                // properties they are @p0 and @p1, followed by @p2/@p3 and @p4/@p5 for the names
                // and values.
                var iniFile = b[iniFileName];
                var blockName = b[block];
                foreach (var property in Properties<T>())
                {
                    // A null property value becomes an empty string, not NULL.
                    var value = Convert.ToString(property.GetValue(entry), CultureInfo.InvariantCulture);
                    b.AddLine("MERGE " + SqlBuilder.Table(databaseName, IniFilesTable) + " AS i");
                    b.AddLine($"USING (SELECT {iniFile} AS IniFileName, {blockName} AS Block, {b[property.Name]} AS Eintrag, {b[value]} AS Wert) AS n");
                    b.AddLine("ON i.IniFileName = n.IniFileName AND i.Block = n.Block AND i.Eintrag = n.Eintrag");
                    b.AddLine("WHEN MATCHED THEN UPDATE SET i.Wert = n.Wert");
                    // SQL Server requires the semicolon after MERGE; it also separates the
                    // statements when there are several properties.
                    b.AddLine("WHEN NOT MATCHED THEN INSERT (IniFileName, Block, Eintrag, Wert) VALUES (n.IniFileName, n.Block, n.Eintrag, n.Wert);");
                }
            }, cancellationToken);
        }

        public static Task DeleteIniFilesEntry(this ISqlClient sqlClient, string databaseName, string iniFileName, string block, string eintrag, CancellationToken cancellationToken)
        {
            return sqlClient.ExecuteNonQueryAsync(b =>
            {
                b.AddLine("DELETE i");
                b.From(databaseName, IniFilesTable, "i");
                b.Where("i.IniFileName = " + b[iniFileName]);
                b.AddLine("AND i.Block = " + b[block]);
                b.AddLine("AND i.Eintrag = " + b[eintrag]);
            }, cancellationToken);
        }

        /// <summary>
        /// Read-only, write-only and indexed properties take no part in reading or writing.
        /// </summary>
        private static PropertyInfo[] Properties<T>() => typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToArray();
    }
}
