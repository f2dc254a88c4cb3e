namespace IxveNor.Erp.Core.BaseEntities
{
	/// <summary>
	/// Automatic is the zero value and thus the default of an unset field.
	/// </summary>
	public enum AngelegtBearbeitetSetMode
	{
		/// <summary>
		/// Werte für Angelegt/Bearbeitet werden automatisch gesetzt.
		/// </summary>
		Automatic,
		/// <summary>
		/// Bitte Werte für Angelegt/Bearbeitet selbst setzen.
		/// </summary>
		Manual,
		/// <summary>
		/// Besondere Entität, bitte keinen Angelegt/Bearbeitet setzen.
		/// </summary>
		Ignore
	}
}
