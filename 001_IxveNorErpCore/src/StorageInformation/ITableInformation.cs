using System.Collections.Generic;

namespace IxveNor.Erp.Core.StorageInformation
{
	/// <summary>
	/// Diese Schnittstelle beschreibt Eigenschaften einen Tabelle.
	/// </summary>
	public interface ITableInformation
	{
		/// <summary>
		/// Liefert den Zugriffsschlüssel der Tabelle.
		/// </summary>
		string TableKey { get; }

		/// <summary>
		/// Liefert den fachlichen Namen der Tabelle.
		/// </summary>
		string Label { get; }

		/// <summary>
		/// Liefert den beschreibenden Text der Tabelle.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Liefert den Namen der Tabelle.
		/// </summary>
		string TableName { get; }

		/// <summary>
		/// Liefert den System-Kürzel der Tabelle.
		/// </summary>
		string TableDescription { get; }

		/// <summary>
		/// Liefert den Namen der Id-Spalte der Tabelle.
		/// </summary>
		string TableIdColumnName { get; }

		/// <summary>
		/// Liefert den KeyFieldInformation der Tabelle.
		/// </summary>
		KeyFieldInformation KeyFieldInformation { get; }




		/// <summary>
		/// Liefert die Information, ob die Tabelle ein Listenform hat.
		/// </summary>
		bool IsListForm { get; }

        /// <summary>
        /// Liefert die Information, ob die Tabelle einen speicherbaren Schlüssel hat.
        /// </summary>
        bool IsKeySave { get; }

        /// <summary>
        /// Liefert die Information, ob die Tabelle einen automatisch fortlaufenden Schlüssel hat.
        /// </summary>
        bool IsKeyAuto { get; }

        /// <summary>
        /// Liefert die Information, ob die Tabelle Notizen führt.
        /// </summary>
        bool HasNotizen { get; }

        /// <summary>
        /// Liefert die Information, ob die Tabelle Archiv ist.
        /// </summary>
        bool IsArchiv { get; }

        /// <summary>
        /// Liefert die Information, ob die Tabelle den Jahreswechsel übernimmt.
        /// </summary>
        bool WithJahreswechselUebernahme { get; }




		/// <summary>
		/// Liefert die Information, ob die Tabelle Extrafelder hat.
		/// </summary>
		bool HasExtrafelder { get; }

		/// <summary>
		/// Liefert die Information, ob die Tabelle Memo-Extrafelder hat.
		/// </summary>
		bool HasMemoExtrafelder { get; }

        /// <summary>
        /// Liefert die Information, ob die Tabelle berechnete Spalten hat.
        /// </summary>
        bool HasBerechneteSpalten { get; }

		/// <summary>
		/// Liefert die Information, ob die Tabelle einen permanenten Filter hat.
		/// </summary>
		bool HasPermanentFilter { get; }




		/// <summary>
		/// Liefert Eigenschaftsinformation für welche Programme die Tabellenklasse relevant ist.
		/// </summary>
		public TableInformationPrograms Programs { get; }

		/// <summary>
		/// Liefert die verwendete Datenbankart.
		/// </summary>
		TableInformationDatabaseKind DatabaseKind { get; }

		/// <summary>
		/// Liefert die Liste der Spaltendefinitionen in einer Tabelle.
		/// </summary>
		IReadOnlyList<ColumnInformation> ColumnInformations { get; }

		/// <summary>
		/// Liefert die Liste der Primärschlüsselspalten-Informationen in einer Tabelle.
		/// </summary>
		IReadOnlyList<PrimaryFieldInformation> PrimaryFieldInformations { get; }

		/// <summary>
		/// Liefert die Liste der Filter-Informationen in einer Tabelle.
		/// </summary>
		IReadOnlyList<FilterFieldInformation> FilterFieldInformations { get; }

		/// <summary>
		/// Liefert die Liste der Vorschlag-Informationen in einer Tabelle.
		/// </summary>
		IReadOnlyList<VorschlagFieldInformation> VorschlagFieldInformations { get; }
	}
}
