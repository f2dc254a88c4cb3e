namespace IxveNor.Erp.Core
{
	/// <summary>
	/// Diese Enumeration kennzeichnet das Resuluat der Aktuallisierung.
	/// </summary>
	public enum UpdateModelResult
	{
		/// <summary>
		/// Das Ergebnis ist nicht bekannt.
		/// </summary>
		Unknown = -1,
		/// <summary>
		/// Der Timestamp hat die akktuellen Stand und der Datensatz wurde akktualisiert.
		/// </summary>
		Ok = 0,
		/// <summary>
		/// Der Timestamp des Datensatzes wurde verändert.
		/// </summary>
		DifferentTimeStamp = 1,
		/// <summary>
		/// Der Datensatz wurde nicht gefunden.
		/// </summary>
		IdNotFound = 2
	}
}
