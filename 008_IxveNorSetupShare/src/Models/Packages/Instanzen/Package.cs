using System;
using System.Collections.Generic;
using LiteDB;
using Newtonsoft.Json;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Helper.Funktionen;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Setup;
using static IxveNor.Setup.Share.Models.Packages.Dateisammlung;

namespace IxveNor.Setup.Share.Models.Packages.Instanzen
{
	/// <summary>
	/// A package the setup works on: built from the stored package settings, from an external
	/// product, a dummy product or a prerequisite, plus the state the setup sets while it runs.
	/// Requires, Features and AbhaengigePackages point at other packages and are not stored.
	/// </summary>
	public class Package
	{
		public Package()
		{
		}

		/// <summary>
		/// Reads back what PackageEinstellungen(Package) and PackageSetupEinstellungen(Package)
		/// take from a package. Requires and Features stay empty: the setup fills them with the
		/// packages the Ids name. installierteVersion stands in where the settings hold no version.
		/// </summary>
		public Package(PackageEinstellungen einstellungen, bool istFeature, Version installierteVersion)
		{
			Id = einstellungen.Typ;
			Type = PaketTyp.Zip;
			IstFeature = istFeature;
			SuiteKeyName = einstellungen.SuiteKeyName;
			RegistryKeys = einstellungen.RegistryKeys;
			Art = einstellungen.Art;
			PreRequisits = einstellungen.PreRequisits;
			Variablen = einstellungen.Variablen;
			Version = einstellungen.Version ?? installierteVersion;
			InterneVersion = einstellungen.InterneVersion ?? Version;
			Typwechsel = einstellungen.Typwechsel;
			ZuweisungAlteProduktSetups = einstellungen.ZuweisungDerProduktnamenFuerAlteSetups;
			IniFiles = einstellungen.IniFiles;
			ShortCuts = einstellungen.ShortCuts;
			SetzeVerzeichnisse = einstellungen.SetzeVerzeichnisse;
			ArchivInfo = einstellungen.ArchivInfo;
			Dateien = einstellungen.Dateien;
			InSprachversionen = einstellungen.InSprachversionen;
			InSetupVarianten = einstellungen.InSetupVarianten;

			var setup = einstellungen.Einstellungen;
			if (setup == null)
			{
				return;
			}

			SetupIcon = setup.Icon;
			Position = HolePosition(setup.Position);
			IstWaehlbaresProdukt = setup.WirdInProduktauflistungAngezeigt;
			AbhaengigeInstallation = setup.AbhaengigeInstallation;
			ComServerFaehig = setup.ComServerFaehig;
			HatEigeneStatusErkennung = setup.HatEigeneStatusErkennung;
			LizenzDateiName = setup.LizenzDateiName;
			EigeneProduktInstanz = setup.EigeneProduktInstanz;
			ErforderlicheNetFrameworkVersion = setup.ErforderlicheNetFrameworkVersion;
			Funktionen = setup.Funktionen;
			WindowsServiceAktionen = setup.WindowsServiceAktionen;
			DeregistriereDll = setup.DeregistriereDll;
			RegistriereDll = setup.RegistriereDll;
			RegistriereAssembly = setup.RegistriereAssembly;
			PruefeXmlVersion = setup.PruefeXmlVersion;
			FuehreDateiAus = setup.FuehreDateiAus;
			EntferneDatei = setup.EntferneDatei;
			EntferneOrdner = setup.EntferneOrdner;
			MussAktualisiertWerden = setup.MussAktualisiertWerden;
			AusblendenBeiStartparameter = setup.AusblendenBeiStartparameter;
			OffeneProzessePruefen = setup.OffeneProzessePruefen;
		}

		/// <summary>
		/// An external product is installed by running its installer (Exe).
		/// </summary>
		public Package(ExternesProdukt produkt, bool istFeature)
		{
			Id = produkt.Name;
			Type = PaketTyp.Exe;
			ExternesProdukt = produkt;
			IstFeature = istFeature;
			IstWaehlbaresProdukt = produkt.SichtbaresPackage;
			ImmerInstallieren = produkt.ImmerInstallieren;
			Nur64Bit = produkt.Nur64Bit;
			Position = produkt.Position;
			SetupIcon = produkt.Icon;
			LizenzDateiName = produkt.LizenzDateiName;
			ArchivInfo = produkt.ArchivInfo;
			Variablen = produkt.Variablen;
			Funktionen = produkt.Funktionen;
			WindowsServiceAktionen = produkt.WindowsServiceAktionen;
			DeregistriereDll = produkt.DeregistriereDll;
			RegistriereDll = produkt.RegistriereDll;
			RegistriereAssembly = produkt.RegistriereAssembly;
			PruefeXmlVersion = produkt.PruefeXmlVersion;
			FuehreDateiAus = produkt.FuehreDateiAus;
			EntferneDatei = produkt.EntferneDatei;
			EntferneOrdner = produkt.EntferneOrdner;
		}

		/// <summary>
		/// A dummy product is only shown as a component this setup does not contain.
		/// </summary>
		public Package(DummyProdukt produkt, bool istFeature)
		{
			Id = produkt.Name;
			Type = PaketTyp.Dummy;
			IstFeature = istFeature;
			Position = HolePosition(produkt.Position);
			SetupIcon = produkt.IconPfad;
		}

		/// <summary>
		/// A prerequisite runs as an external product with the variables of the package that needs
		/// it; its source file name is its Id.
		/// </summary>
		public Package(BenoetigteKomponente komponente, List<XmlVariable> variablen)
		{
			Id = komponente.QuellPfad?.GetFileName()?.NormalizedPath;
			Type = PaketTyp.Exe;
			ExternesProdukt = new ExternesProdukt(komponente);
			Variablen = variablen;
		}

		private static int HolePosition(string position)
		{
			int.TryParse(position, out var wert);
			return wert;
		}

		public string Id { get; set; }

		public PaketTyp Type { get; set; }

		public string Art { get; set; }

		public string SuiteKeyName { get; set; }

		public int Position { get; set; }

		public Version Version { get; set; }

		public Version InterneVersion { get; set; }

		public ComparablePath SetupIcon { get; set; }

		public ComparablePath LizenzDateiName { get; set; }

		public bool IstFeature { get; set; }

		public bool IstWaehlbaresProdukt { get; set; }

		public bool ImmerInstallieren { get; set; }

		public bool Nur64Bit { get; set; }

		public string AbhaengigeInstallation { get; set; }

		public bool ComServerFaehig { get; set; }

		public bool HatEigeneStatusErkennung { get; set; }

		public bool MussAktualisiertWerden { get; set; }

		public bool OffeneProzessePruefen { get; set; }

		public string AusblendenBeiStartparameter { get; set; }

		public string ErforderlicheNetFrameworkVersion { get; set; }

		public EigeneProduktInstanz EigeneProduktInstanz { get; set; }

		public ExternesProdukt ExternesProdukt { get; set; }

		public IDatenbankEinstellungen DatenbankEinstellungen { get; set; }

		public ArchiveInfo ArchivInfo { get; set; }

		public List<Datei> Dateien { get; set; }

		public List<RegistryValue> RegistryKeys { get; set; }

		public List<BenoetigteKomponente> PreRequisits { get; set; }

		public List<XmlVariable> Variablen { get; set; }

		public List<Typwechsel> Typwechsel { get; set; }

		public List<string> ZuweisungAlteProduktSetups { get; set; }

		public List<IniFileDefinition> IniFiles { get; set; }

		public List<Shortcut> ShortCuts { get; set; }

		public Dictionary<string, string> SetzeVerzeichnisse { get; set; }

		public List<string> InSprachversionen { get; set; }

		public List<string> InSetupVarianten { get; set; }

		public List<SetupFunktion> Funktionen { get; set; }

		public List<WindowsServiceAktion> WindowsServiceAktionen { get; set; }

		public List<RegistriereDll> RegistriereDll { get; set; }

		public List<RegistriereAssembly> RegistriereAssembly { get; set; }

		public List<PruefeXmlVersion> PruefeXmlVersion { get; set; }

		public List<FuehreDateiAus> FuehreDateiAus { get; set; }

		public List<EntferneOrdner> EntferneOrdner { get; set; }

		public List<EntferneDatei> EntferneDatei { get; set; }

		public List<DeregistriereDll> DeregistriereDll { get; set; }

		[BsonIgnore]
		[JsonIgnore]
		public List<Package> Requires { get; set; } = new List<Package>();

		[BsonIgnore]
		[JsonIgnore]
		public List<Package> Features { get; set; } = new List<Package>();

		/// <summary>
		/// Packages whose AbhaengigeInstallation names this package.
		/// </summary>
		[BsonIgnore]
		[JsonIgnore]
		public List<Package> AbhaengigePackages { get; set; }

		[BsonIgnore]
		[JsonIgnore]
		public bool HatArchiv => ArchivInfo != null;

		[BsonIgnore]
		[JsonIgnore]
		public bool IstEigenstaendigeInstallation => EigeneProduktInstanz != null;

		// State set while the setup runs.

		public AktuellerStatus AktuellerStatus { get; set; }

		public GeplanterStatus GeplanterStatus { get; set; }

		public GeplanteOperation Operation { get; set; }

		public Version InstallierteVersion { get; set; }

		/// <summary>
		/// The installed version as shown to the user.
		/// </summary>
		public Version InstallierteAnzeigeVersion { get; set; }

		public ComparablePath InstallationsPfad { get; set; }

		/// <summary>
		/// Id of the installed package this one replaces by a change of type.
		/// </summary>
		public string ReplacesPackageWithId { get; set; }

		public bool DarfNichtInstalliertWerden { get; set; }

		public bool InstallationDurchgefuehrt { get; set; }

		public bool InstallationErfolgreich { get; set; }
	}
}
