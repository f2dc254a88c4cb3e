/*
 * Write side of the table description: scalar values are set through one method each, while the
 * primary field, filter, suggestion and column lists are exposed as mutable lists that callers
 * fill directly.
 */
using System.Collections.Generic;

namespace IxveNor.Erp.Core.StorageInformation
{
	public interface ITableInformationSetter
	{
		void SetName(string name);

		void SetDescription(string description);

		void SetTableName(string tableName);

		void SetTableDescription(string tableDescription);

		void SetTableIdColumnName(string tableIdColumnName);

		void SetKeyFieldInformation(KeyFieldInformation keyFieldInformation);

		/// <summary>
		/// There is no setter for this list, so entries are added to the returned List.
		/// </summary>
		List<PrimaryFieldInformation> PrimaryFieldInformations { get; }

		void SetIsListForm(bool isListForm);

		void SetIsKeySave(bool isKeySave);

		void SetIsKeyAuto(bool isKeyAuto);

		void SetHasNotizen(bool hasNotizen);

		void SetIsArchiv(bool isArchiv);

		void SetWithJahreswechselUebernahme(bool withJahreswechselUebernahme);

		void SetHasExtrafelder(bool hasExtrafelder);

		void SetHasMemoExtrafelder(bool hasMemoExtrafelder);

		void SetHasBerechneteSpalten(bool hasBerechneteSpalten);

		void SetHasPermanentFilter(bool hasPermanentFilter);




		void SetPrograms(TableInformationPrograms programs);

		/// <summary>
		/// Like PrimaryFieldInformations, the filter, suggestion and column lists are filled in
		/// place.
		/// </summary>
		List<FilterFieldInformation> FilterFieldInformations { get; }

		List<VorschlagFieldInformation> VorschlagFieldInformations { get; }

		List<ColumnInformation> ColumnInformations { get; }
	}
}
