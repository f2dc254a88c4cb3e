/*
 * Pairs a key column name with a display name; a null, empty or whitespace display name falls back
 * to the column name.
 */
namespace IxveNor.Erp.Core.StorageInformation
{
	public class KeyFieldInformation
	{
		public KeyFieldInformation(string columnName, string displayName = null)
		{
			ColumnName = columnName;
			DisplayName = displayName;
			if (string.IsNullOrWhiteSpace(DisplayName))
			{
				DisplayName = ColumnName;
			}
		}

		public string ColumnName { get; }
		public string DisplayName { get; }
	}
}
