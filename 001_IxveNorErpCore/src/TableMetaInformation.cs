/*
 * Collects column metadata per table. TableMetaInformation holds the columns of one table named by
 * a TableIdentifier, and TableMetaInformationList groups these tables and finds them by identifier
 * equality. The list's Add and AddRange create a table entry on first use, so callers feed columns
 * in without building per-table objects themselves. Excluded field names are matched ignoring
 * case. A missing table is handled differently per method: some return an empty list, some return
 * null, and GetColumnNames throws TableNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using IxveNor.Erp.Core.BaseEntities;
using IxveNor.Erp.Core.Exceptions;

namespace IxveNor.Erp.Core
{
	[DebuggerDisplay("{TableIdentifier}")]
	public class TableMetaInformation
	{
		/// <summary>
		/// Duplicates are dropped only as far as TableColumnInformation's equality defines them,
		/// and result order follows the set, not insertion.
		/// </summary>
		private HashSet<TableColumnInformation> Columns { get; } = new HashSet<TableColumnInformation>();

		public TableMetaInformation(TableIdentifier tableIdentifier)
		{
			TableIdentifier = tableIdentifier ?? throw new ArgumentNullException(nameof(tableIdentifier));
		}

		public TableIdentifier TableIdentifier { get; }
		public string Database => TableIdentifier.Database;

		public string TableName => TableIdentifier.TableName;

		public IReadOnlyList<TableColumnInformation> GetColumns()
		{
			// Returns a new list each call, so callers cannot change the stored set through it.
			return Columns.ToList();
		}

		public IReadOnlyList<TableColumnInformation> GetColumns(IReadOnlyCollection<string> excludedFieldNames)
		{
			// Exclusion ignores case: excluding "id" also drops a column named "ID".
			return Columns
				.Where(x => !excludedFieldNames.Contains(x.ColumnName, StringComparer.OrdinalIgnoreCase))
				.ToList();
		}

		public IEnumerable<TableColumnInformation> GetExtraFieldColumns()
		{
			return Columns.Where(col => col.IsExtraField);
		}

		public IReadOnlyList<string> GetColumnNames()
		{
			return Columns.Select(x => x.ColumnName)
				.ToList();
		}

		public IReadOnlyList<string> GetColumnNames(IReadOnlyCollection<string> excludedFieldNames)
		{
			return Columns
				.Where(x => !excludedFieldNames.Contains(x.ColumnName, StringComparer.OrdinalIgnoreCase))
				.Select(x => x.ColumnName)
				.ToList();
		}

		public void Add(TableColumnInformation columnMetaDataInfo)
		{
			Columns.Add(columnMetaDataInfo);
		}

		public void AddRange(IReadOnlyList<TableColumnInformation> columnMetaDataInfos)
		{
			// Each column goes through the set, so columns already present are skipped silently.
			columnMetaDataInfos.ToList().ForEach(column => Columns.Add(column));
		}

		public bool HasExtraFields()
		{
			return Columns.Any(col => col.IsExtraField);
		}
	}

	public class TableMetaInformationList
	{
		/// <summary>
		/// TableMetaInformation does not override Equals, so this set compares by reference; one
		/// entry per identifier is kept only because Add and AddRange look the table up before
		/// creating it.
		/// </summary>
		private HashSet<TableMetaInformation> Tables { get; } = new HashSet<TableMetaInformation>();

		public IEnumerable<string> GetTableNames()
		{
			return Tables.ToList().Select(table => table.TableName);
		}

		public IEnumerable<TableMetaInformation> GetTables()
		{
			return Tables.ToList();
		}

		public IReadOnlyList<TableColumnInformation> GetColumns()
		{
			// Flattens every table's columns into one list; same-named columns from different
			// tables all appear.
			return Tables.SelectMany(x => x.GetColumns()).ToList();
		}

		public TableMetaInformation GetTable(TableIdentifier tableIdentifier)
		{
			// A null identifier or blank table name counts as not found; otherwise the first table
			// whose identifier Equals the argument is returned.
			if (tableIdentifier == null)
			{
				return null;
			}
			return string.IsNullOrWhiteSpace(tableIdentifier.TableName)
				? null
				: Tables.FirstOrDefault(item => item.TableIdentifier.Equals(tableIdentifier));
		}

		public IReadOnlyList<TableColumnInformation> GetColumns(TableIdentifier tableIdentifier)
		{
			TableMetaInformation tableMetaInformation = GetTable(tableIdentifier);
			// A missing table gives an empty list here, while the overload with exclusions returns
			// null.
			return tableMetaInformation == null
				? new List<TableColumnInformation>()
				: tableMetaInformation.GetColumns();
		}

		public IReadOnlyList<TableColumnInformation> GetColumns(TableIdentifier tableIdentifier, IReadOnlyCollection<string> excludedFieldNames)
		{
			return GetTable(tableIdentifier)?.GetColumns(excludedFieldNames);
		}

		public IEnumerable<TableColumnInformation> GetExtraFieldColumns(TableIdentifier tableIdentifier)
		{
			return GetTable(tableIdentifier)?.GetExtraFieldColumns();
		}

		public bool GetHatExtraFieldColums(TableIdentifier tableIdentifier)
		{
			TableMetaInformation tableMetaInformation = GetTable(tableIdentifier);
			return tableMetaInformation != null && tableMetaInformation.HasExtraFields();
		}

		public IReadOnlyList<string> GetColumnNames(TableIdentifier tableIdentifier)
		{
			TableMetaInformation tableMetaInformation = GetTable(tableIdentifier);
			// Unlike GetColumns, a missing table is an error here.
			return tableMetaInformation == null
				? throw new TableNotFoundException(tableIdentifier)
				: tableMetaInformation.GetColumnNames();
		}

		public IReadOnlyList<string> GetColumnNames(TableIdentifier tableIdentifier, IReadOnlyCollection<string> excludedFieldNames)
		{
			TableMetaInformation tableMetaInformation = GetTable(tableIdentifier);
			return tableMetaInformation == null
				? throw new TableNotFoundException(tableIdentifier)
				: tableMetaInformation.GetColumnNames(excludedFieldNames);
		}

		/// <summary>
		/// Findet alle doppelt vorkommenden Spalten in zwei Entitaeten
		/// und liefert die Namen der Spalten.
		/// </summary>
		public IReadOnlyList<string> GetEqualColumnNames(TableIdentifier tableIdentifier1, TableIdentifier tableIdentifier2,
			IReadOnlyCollection<string> excludedFieldNames)
		{
			// For each remaining column of the first table, the second table's columns are fetched
			// again and searched by name ignoring case. For example, "Name" in table 1 and "NAME"
			// in table 2 yields "Name". A missing second table gives an empty list and so an empty
			// result.
			return GetColumns(tableIdentifier1, excludedFieldNames)
				.Where(tc1 => GetColumns(tableIdentifier2).ToList().Exists(tc2 => tc2.ColumnName.Equals(tc1.ColumnName, StringComparison.OrdinalIgnoreCase)))
				.Select(x => x.ColumnName)
				.ToList();
		}

		public void Add(TableIdentifier tableIdentifier, TableColumnInformation columnMetaDataInfo)
		{
			// The first column for an identifier creates and registers its table; a null
			// identifier reaches the constructor and throws ArgumentNullException.
			TableMetaInformation tableMetaInformation = GetTable(tableIdentifier);
			if (tableMetaInformation == null)
			{
				tableMetaInformation = new TableMetaInformation(tableIdentifier);
				Tables.Add(tableMetaInformation);
			}
			tableMetaInformation.Add(columnMetaDataInfo);
		}

		public void AddRange(TableIdentifier tableIdentifier, IReadOnlyList<TableColumnInformation> columnInformations)
		{
			TableMetaInformation tableMetaInformation = GetTable(tableIdentifier);
			if (tableMetaInformation == null)
			{
				tableMetaInformation = new TableMetaInformation(tableIdentifier);
				Tables.Add(tableMetaInformation);
			}
			tableMetaInformation.AddRange(columnInformations);
		}

		public void Add(TableMetaInformationList tableMetaDataInfoList)
		{
			// Merges another list table by table; columns for an identifier already present here
			// are appended to that existing entry.
			tableMetaDataInfoList.Tables
			.ToList()
			.ForEach(table => AddRange(table.TableIdentifier, table.GetColumns()));
		}
	}
}
