/*
 * Holds the Programmklasse strings that FromProgrammKlasse matches, ignoring case, and that
 * GetProgrammKlasse returns; ProgrammKlassenNamen repeats them as literals.
 */
namespace IxveNor.Abstractions
{
	public static class Programmklasse
	{
		public static readonly string Warenwirtschaft = "FAKT";
		public static readonly string Rechnungswesen = "REWE";
		public static readonly string Lohn = "LOHNCH";
		public static readonly string Artikelmanager = "ARTIKELMAN";
		public static readonly string Kasse = "KASSE";
	}
}
