// Stand-in for a SQL Server behind IxveNor.SqlClient.Framework.ISqlClient (no SQL Server is available on
// these machines): it runs nothing, records each built command (text and parameters) and answers queries
// with the rows its caller put into Rows.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.SqlClient.Command;
using IxveNor.SqlClient.Framework;

namespace SqlServer
{
    public class SqlClientStandIn : ISqlClient
    {
        public List<SqlBuilder> Commands { get; } = new List<SqlBuilder>();

        public List<object[]> Rows { get; } = new List<object[]>();

        public Task ExecuteNonQueryAsync(Action<SqlBuilder> build, CancellationToken cancellationToken)
        {
            this.Record(build);
            return Task.CompletedTask;
        }

        public Task<IReadOnlyList<object[]>> ExecuteQueryAsync(Action<SqlBuilder> build, CancellationToken cancellationToken)
        {
            this.Record(build);
            return Task.FromResult<IReadOnlyList<object[]>>(this.Rows.ToArray());
        }

        private void Record(Action<SqlBuilder> build)
        {
            var builder = new SqlBuilder();
            build(builder);
            this.Commands.Add(builder);
        }
    }
}
