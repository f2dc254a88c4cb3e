using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using IxveNor.Setup.Share.Helper.Funktionen;
using IxveNor.Setup.Share.Models.Setup;
using Path = System.IO.Path;

namespace IxveNor.Setup.Share.Models.Packages
{
	public class Dateisammlung
	{
		/// <summary>
		/// Umgebungsvariablen, welche nur in diesem Paket gültig sind
		/// </summary>
		public List<string> Variablen { get; set; }

		/// <summary>
		/// Key=> UI-Pfad für die Anzeige Value=> Open-Pfad für das Starten
		/// </summary>
		public Dictionary<string, string> SetzeVerzeichnisse { get; set; }

		/// <summary>
		/// Die am Starter anlegbaren Shortcuts
		/// </summary>
		public List<Shortcut> ShortCuts { get; set; }

		/// <summary>
		/// Die anlegbaren  Registry-Values
		/// </summary>
		public List<RegistryValue> RegistryValue { get; set; }

		/// <summary>
		/// zu erstellende Iniinhalte
		/// </summary>
		public List<IniFileDefinition> IniFiles { get; set; }

		/// <summary>
		/// Dateien, welche ausgepackt/gelöscht werden soll
		/// </summary>
		public List<Datei> Dateien { get; set; }

		/// <summary>
		/// All collections start as null here and must be assigned before use.
		/// </summary>
		public Dateisammlung()
		{

		}


		/// <summary>
		/// Beschreibt eine einzelne Datei
		/// </summary>
		public class Datei
		{
			/// <summary>
			/// Zu ignorierende Dateiendungen
			/// </summary>
			public List<string> IgnoriereExtensions { get; set; } = new List<string>();

			/// <summary>
			/// Die Datei ignorieren, wenn sie bereits in einem dieser Verzeichnisse liegt
			/// </summary>
			public List<string> IgnoriereDateiWennBereitsIn { get; set; } = new List<string>();

			/// <summary>
			/// MussInstalliertWerden starts as true and Funktionen as an empty list. All other
			/// action lists stay null.
			/// </summary>
			public Datei()
			{
				Funktionen = new List<SetupFunktion>();
				MussInstalliertWerden = true;
			}

			/// <summary>
			/// Shallow copy. Every list, the paths and the Regex are shared with the source, so
			/// changing a list in one Datei shows up in the other. This constructor does not run
			/// the default constructor, so a null Funktionen in the source stays null.
			/// </summary>
			public Datei(Datei datei)
			{
				QuellPfad = datei.QuellPfad;
				ZielPfad = datei.ZielPfad;
				Bedingung = datei.Bedingung;
				Name = datei.Name;
				Funktionen = datei.Funktionen;
				WindowsServiceAktionen = datei.WindowsServiceAktionen;
				RegistriereDll = datei.RegistriereDll;
				RegistriereAssembly = datei.RegistriereAssembly;
				PruefeXmlVersion = datei.PruefeXmlVersion;
				FuehreDateiAus = datei.FuehreDateiAus;
				EntferneOrdner = datei.EntferneOrdner;
				EntferneDatei = datei.EntferneDatei;
				DeregistriereDll = datei.DeregistriereDll;
				InstalliereMitVersionierung = datei.InstalliereMitVersionierung;
				IstAusUiStartbar = datei.IstAusUiStartbar;
				Permanent = datei.Permanent;
				MussInstalliertWerden = datei.MussInstalliertWerden;
				Schreibschutz = datei.Schreibschutz;
				XmlZielPfad = datei.XmlZielPfad;
				// Both ignore lists replace their initializer lists with the source's instances.
				IgnoriereExtensions = datei.IgnoriereExtensions;
				ErhalteUnterverzeichnisse = datei.ErhalteUnterverzeichnisse;
				IgnoriereDateiWennBereitsIn = datei.IgnoriereDateiWennBereitsIn;
				DateinamenRegex = datei.DateinamenRegex;
			}
			/// <summary>
			/// Der Quellpfad
			/// </summary>
			public ComparablePath QuellPfad { get; set; }

			/// <summary>
			/// Der Zielpfad
			/// </summary>
			public ComparablePath ZielPfad { get; set; }

			/// <summary>
			/// Die Bedingung für die Datei
			/// </summary>
			public string Bedingung { get; set; }

			/// <summary>
			/// Der Dateiname
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// Die Funktionszeiger, wenn die Datei welche aufruft (optional)
			/// </summary>
			public List<SetupFunktion> Funktionen { get; set; }

			/// <summary>
			/// Alle Aufrufe
			/// </summary>
			public List<WindowsServiceAktion> WindowsServiceAktionen { get; set; }

			/// <summary>
			/// Alle Aufrufe
			/// </summary>
			public List<RegistriereDll> RegistriereDll { get; set; }

			/// <summary>
			/// Alle Aufrufe
			/// </summary>
			public List<RegistriereAssembly> RegistriereAssembly { get; set; }

			/// <summary>
			/// Alle Aufrufe
			/// </summary>
			public List<PruefeXmlVersion> PruefeXmlVersion { get; set; }

			/// <summary>
			/// Alle Aufrufe
			/// </summary>
			public List<FuehreDateiAus> FuehreDateiAus { get; set; }

			/// <summary>
			/// Alle Aufrufe
			/// </summary>
			public List<EntferneOrdner> EntferneOrdner { get; set; }

			/// <summary>
			/// Alle Aufrufe
			/// </summary>
			public List<EntferneDatei> EntferneDatei { get; set; }

			/// <summary>
			/// Alle Aufrufe
			/// </summary>
			public List<DeregistriereDll> DeregistriereDll { get; set; }

			/// <summary>
			/// Gibt an, ob die Datei (falls bereits vorhanden) versioniert wird
			/// </summary>
			public bool InstalliereMitVersionierung { get; set; }

			/// <summary>
			/// Gibt an, ob die Datei auch vom UI gestartet werden kann (ohne "Starten" ankreuzen zu müssen)
			/// </summary>
			public bool IstAusUiStartbar { get; set; }

			/// <summary>
			/// Die Datei soll nicht automatisch gelöscht werden
			/// </summary>
			public bool Permanent { get; set; }

			/// <summary>
			/// Die Datei muss installiert werden (dies ist wie eine Bedingung false, da es für Gui gebraucht wird)
			/// </summary>
			public bool MussInstalliertWerden { get; set; }

			/// <summary>
			/// Schreibschutz für die Datei
			/// </summary>
			public bool Schreibschutz { get; set; }

			/// <summary>
			/// Wenn der Zielpfad ins Xmlverzeichnis führt, ist dieser gesetzt.
			/// </summary>
			public ComparablePath XmlZielPfad { get; set; }

			/// <summary>
			/// Am Zielpfad die Unterverzeichnisse mit erstellen bzw. Am QuellPfad die Unterverzeichnisse noch mit importieren
			/// </summary>
			public bool ErhalteUnterverzeichnisse { get; set; }

			/// <summary>
			/// Regulärer Ausdruck für den Dateinamen
			/// </summary>
			public Regex DateinamenRegex { get; set; }
		}
	}
}
