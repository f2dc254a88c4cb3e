/*
 * Immutable triple of column type, column name and a value, stored as passed without checks.
 */
using System;

namespace IxveNor.Erp.Core.StorageInformation
{
	public class FilterFieldInformation
	{
		public FilterFieldInformation(Type columnType, string columnName, object value)
		{
			ColumnType = columnType;
			ColumnName = columnName;
			Value = value;
		}

		public Type ColumnType { get; }
		public string ColumnName { get; }
		public object Value { get; }
	}
}
