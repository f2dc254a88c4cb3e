/*
 * Raised with the identifier of a missing table; a null identifier is rejected, and TableName
 * reads through it.
 */
using System;

namespace IxveNor.Erp.Core.Exceptions
{
    public class TableNotFoundException : Exception
    {
        public TableNotFoundException(TableIdentifier tableIdentifier)
        {
            this.TableIdentifier = tableIdentifier ?? throw new ArgumentNullException(nameof(tableIdentifier));
        }

        public TableIdentifier TableIdentifier { get; }
        public string TableName => this.TableIdentifier.TableName;
    }
}
