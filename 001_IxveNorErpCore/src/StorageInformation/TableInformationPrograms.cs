using System;

namespace IxveNor.Erp.Core.StorageInformation
{
	/// <summary>
	/// Diese Schnittstelle beschreibt Eigenschaften der Tabelle.
	/// </summary>
	[Flags]
	public enum TableInformationPrograms
	{
		/// <summary>
		/// Die Tabelle hat relevanze im Artikelmanager.
		/// </summary>
		Artikelmanager = 1,
		/// <summary>
		/// die Tabelle hat relevanze in Fakt.
		/// </summary>
		Fakt = 2,
		/// <summary>
		/// Die Tabelle hat relevanze im Kassabuch.
		/// </summary>
		Kasse = 4,
		/// <summary>
		/// Die Tabelle hat relevanze in Lohn-Consult.
		/// </summary>
		LohnCh = 8,
		/// <summary>
		/// Die Tabelle hat Relevanz in Rewe.
		/// </summary>
		Rewe = 16,
		/// <summary>
		/// Die Tabelle hat Relevanz im Standardprogramm.
		/// </summary>
		Standard = 32,
		/// <summary>
		/// Die Tabelle hat Relevanz in alle Programmen.
		/// </summary>
		All = Artikelmanager | Fakt | Kasse | LohnCh | Rewe | Standard
	}
}
