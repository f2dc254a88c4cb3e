/*
 * Immutable pair of a column's name and CLR type, stored without any checks.
 */
using System;

namespace IxveNor.Erp.Core.StorageInformation
{
	public class PrimaryFieldInformation
	{
		public PrimaryFieldInformation(Type columnType, string columnName)
		{
			ColumnType = columnType;
			ColumnName = columnName;
		}

		public string ColumnName { get; }
		public Type ColumnType { get; }
	}
}
