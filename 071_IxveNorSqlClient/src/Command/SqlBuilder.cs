using System.Collections.Generic;
using System.Text;

namespace IxveNor.SqlClient.Command
{
    /// <summary>
    /// Collects the text of one SQL command line by line, together with its parameters. Values
    /// never go into the text: the indexer stores them and hands back their parameter name.
    /// </summary>
    public class SqlBuilder
    {
        private readonly StringBuilder commandText = new StringBuilder();
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public string CommandText => this.commandText.ToString();

        /// <summary>
        /// Parameter names (@p0, @p1, ...) with their values, in the order they were added.
        /// </summary>
        public IReadOnlyDictionary<string, object> Parameters => this.parameters;

        /// <summary>
        /// Adds the value as a new parameter and returns its name for use in the text.
        /// </summary>
        public string this[object value]
        {
            get
            {
                var name = "@p" + this.parameters.Count;
                this.parameters.Add(name, value);
                return name;
            }
        }

        public SqlBuilder AddLine(string line)
        {
            this.commandText.AppendLine(line);
            return this;
        }

        public SqlBuilder From(string databaseName, string tableName, string alias) => this.AddLine("FROM " + Table(databaseName, tableName) + " " + alias);

        public SqlBuilder InnerJoin(string databaseName, string tableName, string alias) => this.AddLine("INNER JOIN " + Table(databaseName, tableName) + " " + alias);

        public SqlBuilder LeftJoin(string databaseName, string tableName, string alias) => this.AddLine("LEFT JOIN " + Table(databaseName, tableName) + " " + alias);

        public SqlBuilder Where(string condition) => this.AddLine("WHERE " + condition);

        /// <summary>
        /// The table name qualified with database and schema: [db].[dbo].[TABLE].
        /// </summary>
        public static string Table(string databaseName, string tableName) => "[" + databaseName + "].[dbo].[" + tableName + "]";
    }
}
