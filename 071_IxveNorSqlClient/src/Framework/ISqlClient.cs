using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.SqlClient.Command;

namespace IxveNor.SqlClient.Framework
{
    /// <summary>
    /// Runs commands that the caller builds with a <see cref="SqlBuilder"/>.
    /// </summary>
    public interface ISqlClient
    {
        Task ExecuteNonQueryAsync(Action<SqlBuilder> build, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the values of every row the command selects, in column order.
        /// </summary>
        Task<IReadOnlyList<object[]>> ExecuteQueryAsync(Action<SqlBuilder> build, CancellationToken cancellationToken);
    }
}
