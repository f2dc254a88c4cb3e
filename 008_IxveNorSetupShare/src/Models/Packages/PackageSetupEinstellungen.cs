/*
 * Holds the setup settings of one package: display names, descriptions, dependencies, features,
 * and the lists of actions to run during setup, such as functions, service actions, DLL and
 * assembly registration, XML version checks, files to run, and files or folders to remove. It also
 * holds single options such as the icon, the position, licence file name and required .NET
 * Framework version. An instance can start empty, be copied from any IPackageSetupEinstellungen,
 * or be built from a Package definition. The copying constructors assign the source lists directly
 * instead of duplicating them, so the new object and its source share those lists.
 */
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Helper.Funktionen;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Serialisierung;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Share.Models.Setup;


namespace IxveNor.Setup.Share.Models.Packages
{
	public class PackageSetupEinstellungen : IPackageSetupEinstellungen
	{
		/// <summary>
		/// Every list starts out empty, so an object from the parameterless constructor can be
		/// walked through without null checks.
		/// </summary>
		public List<KeyValuePair>       Anzeigenamen               { get; set; } = new List<KeyValuePair>();
		public List<KeyValuePair>       Beschreibungen             { get; set; } = new List<KeyValuePair>();
		public List<string>             Requires                   { get; set; } = new List<string>();
		public List<string>             Features                   { get; set; } = new List<string>();
		public List<SetupFunktion>      Funktionen                 { get; set; } = new List<SetupFunktion>();
		public List<WindowsServiceAktion>	WindowsServiceAktionen	   { get; set; } = new List<WindowsServiceAktion>();
		public List<RegistriereDll>     RegistriereDll	           { get; set; } = new List<RegistriereDll>();
		public List<RegistriereAssembly> RegistriereAssembly	   { get; set; } = new List<RegistriereAssembly>();
		public List<PruefeXmlVersion>	PruefeXmlVersion		   { get; set; } = new List<PruefeXmlVersion>();
		public List<FuehreDateiAus>     FuehreDateiAus			   { get; set; } = new List<FuehreDateiAus>();
		public List<EntferneOrdner>	    EntferneOrdner			   { get; set; } = new List<EntferneOrdner>();
		public List<EntferneDatei>      EntferneDatei			   { get; set; } = new List<EntferneDatei>();
		public List<DeregistriereDll>   DeregistriereDll           { get; set; } = new List<DeregistriereDll>();

		/// <summary>
		/// Scalar settings have no initializer, so they stay null or false until a constructor or
		/// caller sets them.
		/// </summary>
		public ComparablePath			Icon                       { get; set; }
		public string                   Position                   { get; set; }
		public bool                     WirdInProduktauflistungAngezeigt { get; set; }
		public string                   AbhaengigeInstallation     { get; set; }
		public bool                     ComServerFaehig            { get; set; }
		public bool                     HatEigeneStatusErkennung   { get; set; }
		public ComparablePath           LizenzDateiName            { get; set; }
		public EigeneProduktInstanz     EigeneProduktInstanz       { get; set; }
		public string                   ErforderlicheNetFrameworkVersion { get; set; }
		public bool                     MussAktualisiertWerden     { get; set; }
		public string                   AusblendenBeiStartparameter{ get; set; }
		public bool                     OffeneProzessePruefen      { get; set; }

		public PackageSetupEinstellungen()
		{
		}

		/// <summary>
		/// Takes each value from the interface as it is. If a source list is null, the matching
		/// property here becomes null and the empty-list initializer is replaced.
		/// </summary>
		public PackageSetupEinstellungen(IPackageSetupEinstellungen einstellungen)
		{
			Icon                       = einstellungen.Icon;
			// The list is shared, not copied: adding an entry through either object changes what
			// both see.
			Anzeigenamen               = einstellungen.Anzeigenamen;
			Beschreibungen             = einstellungen.Beschreibungen;
			Position                   = einstellungen.Position;
			Requires                   = einstellungen.Requires;
			WirdInProduktauflistungAngezeigt = einstellungen.WirdInProduktauflistungAngezeigt;
			Features                   = einstellungen.Features;
			AbhaengigeInstallation     = einstellungen.AbhaengigeInstallation;
			ComServerFaehig            = einstellungen.ComServerFaehig;
			HatEigeneStatusErkennung   = einstellungen.HatEigeneStatusErkennung;
			LizenzDateiName            = einstellungen.LizenzDateiName;
			EigeneProduktInstanz       = einstellungen.EigeneProduktInstanz;
			ErforderlicheNetFrameworkVersion = einstellungen.ErforderlicheNetFrameworkVersion;
			Funktionen                 = einstellungen.Funktionen;
			WindowsServiceAktionen     = einstellungen.WindowsServiceAktionen;
			DeregistriereDll           = einstellungen.DeregistriereDll;
			RegistriereDll             = einstellungen.RegistriereDll;
			RegistriereAssembly        = einstellungen.RegistriereAssembly;
			PruefeXmlVersion           = einstellungen.PruefeXmlVersion;
			FuehreDateiAus             = einstellungen.FuehreDateiAus;
			EntferneDatei              = einstellungen.EntferneDatei;
			EntferneOrdner             = einstellungen.EntferneOrdner;
			MussAktualisiertWerden     = einstellungen.MussAktualisiertWerden;
			AusblendenBeiStartparameter= einstellungen.AusblendenBeiStartparameter;
			OffeneProzessePruefen      = einstellungen.OffeneProzessePruefen;
		}

		/// <summary>
		/// Builds settings from a Package. The properties are renamed or converted on the way in,
		/// and only Requires and Features get new lists of their own.
		/// </summary>
		public PackageSetupEinstellungen(Package einstellungen)
		{
			// Anzeigenamen and Beschreibungen are not taken from the Package, so on this path they
			// keep their empty initial lists.
			Icon                       = einstellungen.SetupIcon;
			// Position is stored as text, so whatever type the Package uses is turned into its
			// ToString form here.
			Position                   = einstellungen.Position.ToString();
			// Only the Id of each required entry is kept. For example, two entries with Ids "A"
			// and "B" become the list ["A", "B"]. A null Requires collection would throw here.
			Requires                   = einstellungen.Requires.Select(x => x.Id).ToList();
			// Whether the package can be chosen decides whether it is shown in the product list.
			WirdInProduktauflistungAngezeigt = einstellungen.IstWaehlbaresProdukt;
			Features                   = einstellungen.Features.Select(x => x.Id).ToList();
			AbhaengigeInstallation     = einstellungen.AbhaengigeInstallation;
			ComServerFaehig            = einstellungen.ComServerFaehig;
			HatEigeneStatusErkennung   = einstellungen.HatEigeneStatusErkennung;
			LizenzDateiName            = einstellungen.LizenzDateiName;
			EigeneProduktInstanz       = einstellungen.EigeneProduktInstanz;
			ErforderlicheNetFrameworkVersion = einstellungen.ErforderlicheNetFrameworkVersion;
			// From here on the action lists are shared with the Package, the same way as in the
			// interface-copy constructor.
			Funktionen                 = einstellungen.Funktionen;
			WindowsServiceAktionen     = einstellungen.WindowsServiceAktionen;
			DeregistriereDll           = einstellungen.DeregistriereDll;
			RegistriereDll             = einstellungen.RegistriereDll;
			RegistriereAssembly        = einstellungen.RegistriereAssembly;
			PruefeXmlVersion           = einstellungen.PruefeXmlVersion;
			FuehreDateiAus             = einstellungen.FuehreDateiAus;
			EntferneDatei              = einstellungen.EntferneDatei;
			EntferneOrdner             = einstellungen.EntferneOrdner;
			MussAktualisiertWerden     = einstellungen.MussAktualisiertWerden;
			AusblendenBeiStartparameter= einstellungen.AusblendenBeiStartparameter;
			OffeneProzessePruefen      = einstellungen.OffeneProzessePruefen;
		}
	}
}
