/*
 * Keeps table descriptions keyed by their table key and lets callers register, look up and
 * enumerate them. The AddDatenTable, AddMandantTable and AddJahrTable helpers each build a
 * TableInformation of one database kind from the key and setter callback, then route it through
 * Add. As a result, registering a second table with the same key replaces the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IxveNor.Erp.Core.StorageInformation
{
	public class BaseTableInformations: IEnumerable<TableInformation>
	{
		private Dictionary<string, TableInformation> Items { get; } = new Dictionary<string, TableInformation>();

		public TableInformation this[string tableKey]
		{
			get
			{
				// An unknown key yields null instead of throwing, so callers must check the
				// result.
				if (!Items.TryGetValue(tableKey, out TableInformation result))
				{
					return null;
				}
				return result;
			}
		}

		public TableInformation Get(string tableKey)
		{
			return this[tableKey];
		}

		public TableInformation Add(TableInformation tableInformation)
		{
			// Indexer assignment overwrites an existing entry with the same key, where
			// Dictionary.Add would throw.
			Items[tableInformation.TableKey] = tableInformation;
			return tableInformation;
		}

		public TableInformation AddDatenTable(string tableKey, Action<ITableInformationSetter> setter)
		{
			return Add(new TableInformation(TableInformationDatabaseKind.Daten, tableKey, setter));
		}

		public TableInformation AddMandantTable(string tableKey, Action<ITableInformationSetter> setter)
		{
			return Add(new TableInformation(TableInformationDatabaseKind.Mandant, tableKey, setter));
		}

		public TableInformation AddJahrTable(string tableKey, Action<ITableInformationSetter> setter)
		{
			return Add(new TableInformation(TableInformationDatabaseKind.Jahr, tableKey, setter));
		}

		#region IEnumerable<TableInformation>

		/// <inheritdoc />
		public IEnumerator<TableInformation> GetEnumerator()
		{
			return Items.Values.GetEnumerator();
		}

		/// <inheritdoc />
		IEnumerator IEnumerable.GetEnumerator()
		{
			return Items.Values.GetEnumerator();
		}

		#endregion
	}
}
