/*
 * Holds the settings of one setup package. It can be built empty, copied from another
 * IPackageEinstellungen, or filled from an Instanzen.Package. Both filling constructors copy each
 * value across by assignment, so lists, dictionaries and other reference values end up shared with
 * the source rather than duplicated. Only the nested setup settings are wrapped in a new
 * PackageSetupEinstellungen. Versions are kept as strings and turned into Version objects only
 * when they are read.
 */
using IxveNor.Setup.Share.Enum.Builder;
using IxveNor.Setup.Share.Interfaces.Packages;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages;
using static IxveNor.Setup.Share.Models.Packages.Dateisammlung;
using System;
using System.Collections.Generic;
using Instanzen = IxveNor.Setup.Share.Models.Packages.Instanzen;

namespace IxveNor.Setup.Share.Models.Setup
{
	public class PackageEinstellungen : IPackageEinstellungen
	{
		public PackageEinstellungen()
		{
		}

		/// <summary>
		/// Copy constructor. einstellungen.Einstellungen is cast to IPackageSetupEinstellungen, so
		/// the source's nested settings must support that interface for the copy to succeed.
		/// </summary>
		public PackageEinstellungen(IPackageEinstellungen einstellungen)
		{
			Einstellungen = new PackageSetupEinstellungen((IPackageSetupEinstellungen)einstellungen.Einstellungen);
			Typ = einstellungen.Typ;
			SuiteKeyName = einstellungen.SuiteKeyName;
			RegistryKeys = einstellungen.RegistryKeys;
			Art = einstellungen.Art;
			PreRequisits = einstellungen.PreRequisits;
			Variablen = einstellungen.Variablen;
			VersionString = einstellungen.VersionString;
			InterneVersionString = einstellungen.InterneVersionString;
			Typwechsel = einstellungen.Typwechsel;
			ZuweisungDerProduktnamenFuerAlteSetups = einstellungen.ZuweisungDerProduktnamenFuerAlteSetups;
			IniFiles = einstellungen.IniFiles;
			ShortCuts = einstellungen.ShortCuts;
			SetzeVerzeichnisse = einstellungen.SetzeVerzeichnisse;
			ArchivInfo = einstellungen.ArchivInfo;
			Dateien = einstellungen.Dateien;
			InSprachversionen = einstellungen.InSprachversionen;
			InSetupVarianten = einstellungen.InSetupVarianten;
			DateiMergeMode = einstellungen.DateiMergeMode;
		}

		/// <summary>
		/// Maps an Instanzen.Package: its Id becomes Typ, and its Version and InterneVersion are
		/// stored through ToString so the string-backed properties below can parse them back.
		/// </summary>
		public PackageEinstellungen(Instanzen.Package einstellungen)
		{
			Einstellungen = new PackageSetupEinstellungen(einstellungen);
			Typ = einstellungen.Id;
			SuiteKeyName = einstellungen.SuiteKeyName;
			RegistryKeys = einstellungen.RegistryKeys;
			Art = einstellungen.Art;
			PreRequisits = einstellungen.PreRequisits;
			Variablen = einstellungen.Variablen;
			VersionString = einstellungen.Version.ToString();
			InterneVersionString = einstellungen.InterneVersion.ToString();
			Typwechsel = einstellungen.Typwechsel;
			ZuweisungDerProduktnamenFuerAlteSetups = einstellungen.ZuweisungAlteProduktSetups;
			IniFiles = einstellungen.IniFiles;
			ShortCuts = einstellungen.ShortCuts;
			SetzeVerzeichnisse = einstellungen.SetzeVerzeichnisse;
			ArchivInfo = einstellungen.ArchivInfo;
			Dateien = einstellungen.Dateien;
			InSprachversionen = einstellungen.InSprachversionen;
			InSetupVarianten = einstellungen.InSetupVarianten;
		}

		public PackageSetupEinstellungen Einstellungen { get; set; }

		public string Typ { get; set; }

		public string SuiteKeyName { get; set; }

		public List<RegistryValue> RegistryKeys { get; set; }

		public string Art { get; set; }

		public List<BenoetigteKomponente> PreRequisits { get; set; }

		public List<XmlVariable> Variablen { get; set; }

		public string VersionString { get; set; }

		public string InterneVersionString { get; set; }

		/// <summary>
		/// Starts as an empty list for the parameterless constructor. Both other constructors
		/// replace it with the source's list, whatever that holds.
		/// </summary>
		public List<Typwechsel> Typwechsel { get; set; } = new List<Typwechsel>();

		public List<string> ZuweisungDerProduktnamenFuerAlteSetups { get; set; }

		public List<IniFileDefinition> IniFiles { get; set; }

		public List<Shortcut> ShortCuts { get; set; }

		public Dictionary<string, string> SetzeVerzeichnisse { get; set; }

		public ArchiveInfo ArchivInfo { get; set; }

		public List<Datei> Dateien { get; set; }

		/// <summary>
		/// Nullable, so the absence of a merge mode can be told apart from any FileMergeMode value.
		/// </summary>
		public FileMergeMode? DateiMergeMode { get; set; }

		public List<string> InSprachversionen { get; set; }

		public List<string> InSetupVarianten { get; set; }

		/// <summary>
		/// Computed on every read from VersionString, so changing the string changes the result. No
		/// parsed value is cached.
		/// </summary>
		public Version Version => VersionsHelper.HoleVersion(VersionString);

		public Version InterneVersion => VersionsHelper.HoleVersion(InterneVersionString);
	}
}
