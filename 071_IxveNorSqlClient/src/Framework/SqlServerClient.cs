/*
 * Runs commands described through a SqlBuilder callback on SQL Server. Both execute methods follow
 * one path: a connection string is built from the provider's current parameters, CreateCommand
 * runs the caller's callback and copies its text and parameters into a SqlCommand, then the
 * connection opens and the command runs. The using blocks dispose reader, command and connection
 * when the method ends.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.SqlClient.Command;
using IxveNor.SqlServer.ConnectionParameter;

namespace IxveNor.SqlClient.Framework
{
    /// <summary>
    /// Runs the built commands with their parameters on the SQL Server named by the connection
    /// parameters; each command opens its own connection.
    /// </summary>
    public class SqlServerClient : ISqlClient
    {
        public SqlServerClient(ISqlServerConnectionParameterProvider connectionParameterProvider)
        {
            this.ConnectionParameterProvider = connectionParameterProvider;
        }

        private ISqlServerConnectionParameterProvider ConnectionParameterProvider { get; }

        public async Task ExecuteNonQueryAsync(Action<SqlBuilder> build, CancellationToken cancellationToken)
        {
            using (var connection = new SqlConnection(this.CreateConnectionString()))
            using (var command = CreateCommand(connection, build))
            {
                // Opening follows CreateCommand, so a build callback that throws fails before any
                // connection is opened.
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task<IReadOnlyList<object[]>> ExecuteQueryAsync(Action<SqlBuilder> build, CancellationToken cancellationToken)
        {
            var rows = new List<object[]>();
            using (var connection = new SqlConnection(this.CreateConnectionString()))
            using (var command = CreateCommand(connection, build))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                using (var reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                {
                    while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                    {
                        // One array per row, sized by FieldCount; database NULLs come back as
                        // DBNull.Value, not null.
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                }
            }

            // A query that selects no rows gives an empty list.
            return rows;
        }

        private static SqlCommand CreateCommand(SqlConnection connection, Action<SqlBuilder> build)
        {
            var builder = new SqlBuilder();
            build(builder);

            var command = new SqlCommand(builder.CommandText, connection);
            foreach (var parameter in builder.Parameters)
            {
                // Null becomes DBNull.Value because SqlClient treats a parameter whose value is
                // null as not supplied; AddWithValue infers the SQL type from the value's runtime
                // type, e.g. a string becomes nvarchar.
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            }

            return command;
        }

        /// <summary>
        /// Asks the provider anew on each call, so changed parameters apply from the next command
        /// on.
        /// </summary>
        private string CreateConnectionString()
        {
            var parameter = this.ConnectionParameterProvider.CreateSqlServerConnectionParameter();
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = parameter.ServerAddress,
                IntegratedSecurity = parameter.IntegratedSecurity,
                Pooling = parameter.Pooling,
                Encrypt = parameter.Encrypt,
                TrustServerCertificate = parameter.TrustServerCertificate,
                MultipleActiveResultSets = parameter.MultipleActiveResultSets
            };

            // Credentials go in only for SQL authentication; null ones become empty because the
            // builder's setters reject null.
            if (!parameter.IntegratedSecurity)
            {
                builder.UserID = parameter.UserName ?? string.Empty;
                builder.Password = parameter.Password ?? string.Empty;
            }

            if (parameter.ApplicationName != null)
            {
                builder.ApplicationName = parameter.ApplicationName;
            }

            return builder.ConnectionString;
        }
    }
}
