namespace IxveNor.Erp.Core.StorageInformation
{
	/// <summary>
	/// Datenbankart.
	/// </summary>
	public enum TableInformationDatabaseKind
	{
		/// <summary>
		/// Daten-Datenbank.
		/// </summary>
		Daten,
		/// <summary>
		/// Mangandant-Datenbank.
		/// </summary>
		Mandant,
		/// <summary>
		/// Geschäftsjahr-Datenbank
		/// </summary>
		Jahr
	}
}
