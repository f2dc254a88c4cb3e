/*
 * Immutable description of one database column: owning table, name, CLR type, SqlDbType and a
 * length that defaults to 0.
 */
using System;
using System.Data;

namespace IxveNor.Erp.Core.StorageInformation
{
	public class ColumnInformation
	{
		public ColumnInformation(string tableName, string name, Type type, SqlDbType databaseType, int length = 0)
		{
			TableName = tableName;
			Name = name;
			Type = type;
			DatabaseType = databaseType;
			Length = length;
		}

		public string TableName { get; }
		public string Name { get; }
		public Type Type { get; }
		public SqlDbType DatabaseType { get; }
		public int Length { get; }
	}
}
