/*
 * Classifies DatabaseType values into Daten, Mandant and Jahr kinds, and derives a type from a
 * database name or a Programmklasse string. The Standard and LohnCh Mandant types each have a Jahr
 * counterpart, while ArtikelmanagerMandant has none, and the Jahr-related methods follow that
 * split.
 */
using System.Linq;
using System;

namespace IxveNor.Abstractions
{
	public static class DatabaseTypeExtensions
	{
		public static bool IsDaten(this DatabaseType datenbankTyp)
		{
			return datenbankTyp == DatabaseType.Daten;
		}


		public static bool IsMandant(this DatabaseType datenbankTyp)
		{
			switch (datenbankTyp)
			{
				case DatabaseType.StandardMandant:
				case DatabaseType.LohnChMandant:
				case DatabaseType.ArtikelmanagerMandant:
					return true;
			}
			return false;
		}


		/// <summary>
		/// True exactly for the Mandant types that EntsprechendesJahr accepts.
		/// ArtikelmanagerMandant is a Mandant without a Jahr type.
		/// </summary>
		public static bool IsMandantMitJahr(this DatabaseType datenbankTyp)
		{
			switch (datenbankTyp)
			{
				case DatabaseType.StandardMandant:
				case DatabaseType.LohnChMandant:
					return true;
			}
			return false;
		}


		public static bool IsJahr(this DatabaseType datenbankTyp)
		{
			switch (datenbankTyp)
			{
				case DatabaseType.StandardJahr:
				case DatabaseType.LohnChJahr:
					return true;
			}
			return false;
		}


		public static DatabaseType EntsprechendesJahr(this DatabaseType datenbankTyp)
		{
			switch (datenbankTyp)
			{
				case DatabaseType.StandardMandant:
					return DatabaseType.StandardJahr;
				case DatabaseType.LohnChMandant:
					return DatabaseType.LohnChJahr;
			}
			// Reached for ArtikelmanagerMandant, Daten, both Jahr types and any other value.
			throw new ArgumentOutOfRangeException(nameof(datenbankTyp), (int)datenbankTyp, "Das ist kein Mandant.");
		}

		/// <returns>Null wenn nach der Programmklasse nicht eindeutig entschieden werden kann, für welchen Mandanten-Typ man die Klasse verwendet werden kann.</returns>
		public static DatabaseType? FromProgrammKlasse(string programmKlasse)
		{
			// Warenwirtschaft, Rechnungswesen and Kasse all share StandardMandant. The comparison
			// ignores case, and null or unknown text returns null.
			if (string.Equals(programmKlasse, Programmklasse.Warenwirtschaft, StringComparison.OrdinalIgnoreCase) ||
				string.Equals(programmKlasse, Programmklasse.Rechnungswesen, StringComparison.OrdinalIgnoreCase) ||
				string.Equals(programmKlasse, Programmklasse.Kasse, StringComparison.OrdinalIgnoreCase))
			{
				return DatabaseType.StandardMandant;
			}
			if (string.Equals(programmKlasse, Programmklasse.Lohn, StringComparison.OrdinalIgnoreCase))
			{
				return DatabaseType.LohnChMandant;
			}
			if (string.Equals(programmKlasse, Programmklasse.Artikelmanager, StringComparison.OrdinalIgnoreCase))
			{
				return DatabaseType.ArtikelmanagerMandant;
			}
			return null;
		}

		/// <summary>
		/// Jahr types share the classes of their Mandant, and these literals equal the
		/// Programmklasse constants. Daten and any other value throw.
		/// </summary>
		public static string[] ProgrammKlassenNamen(this DatabaseType datenbankTyp)
		{
			switch (datenbankTyp)
			{
				case DatabaseType.StandardMandant:
				case DatabaseType.StandardJahr:
					return new[] { "FAKT", "REWE", "KASSE" };
				case DatabaseType.LohnChMandant:
				case DatabaseType.LohnChJahr:
					return new[] { "LOHNCH" };
				case DatabaseType.ArtikelmanagerMandant:
					return new[] { "ARTIKELMAN" };
			}
			throw new ArgumentOutOfRangeException(nameof(datenbankTyp), (int)datenbankTyp, "Keine sinnvolle Programmzuordnung möglich.");
		}

		public static DatabaseType[] AllDatenbankTypes { get; } = new[]
		{
			DatabaseType.Daten,
			DatabaseType.StandardMandant,
			DatabaseType.LohnChMandant,
			DatabaseType.ArtikelmanagerMandant,
			DatabaseType.StandardJahr,
			DatabaseType.LohnChJahr,
		};

		public static DatabaseType[] AllMandantDatenbankTypes { get; } = new[]
		{
			DatabaseType.StandardMandant,
			DatabaseType.LohnChMandant,
			DatabaseType.ArtikelmanagerMandant,
		};

		/// <summary>
		/// A dash anywhere in the name marks it as a Jahr name. databaseName must not be null.
		/// </summary>
		public static bool IsJahrDatabaseName(string databaseName)
		{
			return databaseName.Contains("-");
		}

		/// <summary>
		/// Checks run in order. The SL_DATEN prefix wins even when a dash is present; then the dash
		/// decides Jahr versus Mandant; then the prefix picks the kind. For example, "SL_LCH1-2" is
		/// LohnChJahr and "SL_AM1" is ArtikelmanagerMandant. "SL_AM1-2" is StandardJahr, because
		/// only SL_LCH is checked on the Jahr side. Any other name becomes StandardMandant or
		/// StandardJahr.
		/// </summary>
		public static DatabaseType GetDatabaseTypeFromDatabaseName(string databaseName)
		{
			if (databaseName.StartsWith(@"SL_DATEN", StringComparison.OrdinalIgnoreCase))
			{
				return DatabaseType.Daten;
			}

			if (IsJahrDatabaseName(databaseName))
			{
				//jahr
				if (databaseName.StartsWith(@"SL_LCH", StringComparison.OrdinalIgnoreCase))
					return DatabaseType.LohnChJahr;
				else
					return DatabaseType.StandardJahr;
			}
			else
			{
				//mandant
				if (databaseName.StartsWith(@"SL_LCH", StringComparison.OrdinalIgnoreCase))
					return DatabaseType.LohnChMandant;
				if (databaseName.StartsWith(@"SL_AM", StringComparison.OrdinalIgnoreCase))
					return DatabaseType.ArtikelmanagerMandant;
				else
					return DatabaseType.StandardMandant;
			}
		}
	}
}
