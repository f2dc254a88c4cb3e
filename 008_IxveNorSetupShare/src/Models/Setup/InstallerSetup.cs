using LiteDB;
using Newtonsoft.Json;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Builder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace IxveNor.Setup.Share.Models.Setup
{
	/// <summary>
	/// Full installer settings. LogValues writes the whole object tree through a logging callback.
	/// </summary>
	public class InstallerSetup : IInstallerSetup
	{
		/// <summary>
		/// Die Sprachversion
		/// </summary>
		public XmlSprachversion Sprachversion { get; set; }

		/// <summary>
		/// Windowsversion steuern
		/// </summary>
		public Windowsversion Windowsversion { get; set; } = new Windowsversion();

		/// <summary>
		/// Die Methodensammlung
		/// </summary>
		[BsonIgnore]
		public IExternalMethods Methoden { get; set; }

		/// <summary>
		/// Uninstallsetup?
		/// </summary>
		public bool IstUninstallSetup { get; set; }

		/// <summary>
		/// Der Setupname
		/// </summary>
		public string SetupName { get; set; }

		/// <summary>
		/// Exernes Produkt hinzufügen (Pakete immer davor installieren, wenn ohne Kontrolle installiert wird)
		/// </summary>
		public List<ExternesProdukt> ExternePackages { get; set; } = new List<ExternesProdukt>();

		/// <summary>
		/// Hinzugefügte, am Setup steuerbare Pakete
		/// </summary>
		public List<DummyProdukt> DummyPackages { get; set; } = new List<DummyProdukt>();

		/// <summary>
		/// Pakete, welches es am Build noch gibt
		/// </summary>
		public List<PackageEinstellungen> Packages { get; set; } = new List<PackageEinstellungen>();

		/// <summary>
		/// Die Datenbankeinstellungen, welche vorkonfiguriert werden können
		/// </summary>
		public DatenbankEinstellungen DatenbankEinstellungen { get; set; }

		/// <summary>
		/// Die Buildnummer anzeigen?
		/// </summary>
		public bool BuildnummerAnzeige { get; set; }

		/// <summary>
		/// Der Pfad, wo die Installation stattfindet
		/// </summary>
		public ComparablePath Installationsordner { get; set; }

		/// <summary>
		/// Die Versionsnummer
		/// </summary>
		public string Versionsnummer { get; set; }

		/// <summary>
		/// Der Registry-Keyname
		/// </summary>
		public string RegistryKeyName { get; set; }

		/// <summary>
		/// Die INI-Datei, welches das Datenverzeichnis enthält
		/// </summary>
		public string IniDatenverzeichnis { get; set; }

		/// <summary>
		/// Mindestversion für die Standard-Xml
		/// </summary>
		public string MindestVersionStandardXml { get; set; }

		/// <summary>
		/// Unabhängiges Setup ausnahmsweise erstellen
		/// </summary>
		public bool IstUnabhaengigesSetup { get; set; }

		/// <summary>
		/// Einzelinstallation?
		/// </summary>
		public bool IstEinzelInstallation { get; set; }

		/// <summary>
		/// Offene Prozesse prüfen
		/// </summary>
		public bool OffeneProzessePruefen { get; set; }

		/// <summary>
		/// Die Setup-Exe bei einer Serverinstallation kopieren
		/// </summary>
		public bool KopiereSetupExeBeiServerinstallation { get; set; }

		/// <summary>
		/// Die Standard-Xml-Version
		/// </summary>
		public string StandardXmlVersion { get; set; }

		/// <summary>
		/// Die Elster-Version
		/// </summary>
		public string UnterstuetzteElsterVersion { get; set; }

		/// <summary>
		/// Kann der DB-Checker gestartet werden?
		/// </summary>
		public bool DbcheckerStartbar { get; set; }

		/// <summary>
		/// Kann Server oder einplatz ausgewählt werden>
		/// </summary>
		public bool ServerEinplatzWaehlbar { get; set; }

		/// <summary>
		/// Können Zusatzoptionen ausgewählt werden?
		/// </summary>
		public bool ZusatzOptionenWaehlbar { get; set; }

		/// <summary>
		/// Die kompatible Setupversion
		/// </summary>
		public string KompatibleSetupVersion { get; set; }

		/// <summary>
		/// Der Mindestversionstext
		/// </summary>
		public string MindestVersionText { get; set; }

		/// <summary>
		/// Der Einzelinstallationsname
		/// </summary>
		public string EinzelInstallationsName { get; set; }


		/// <summary>
		/// Die Versionsnummer
		/// </summary>
		[BsonIgnore]
		[JsonIgnore]
		public Version Version
		{
			// Errors from HoleVersion are swallowed and give 0.0.0.0. The value is excluded from
			// both LiteDB and JSON because it is derived from Versionsnummer.
			get
			{
				try
				{
					return Models.Helper.VersionsHelper.HoleVersion(Versionsnummer);
				}
				catch
				{

				}

				return new Version(0, 0, 0, 0);
			}
		}

		/// <summary>
		/// Der Standardkonstruktor
		/// </summary>
		public InstallerSetup() : base()
		{

		}

		/// <summary>
		/// Konstruktor für externe Methodensammlung
		/// </summary>
		/// <param name="methoden"></param>
		public InstallerSetup(IExternalMethods methoden) : this()
		{
			Methoden = methoden;
		}

		/// <summary>
		/// Konstruktor für Builder-Setup
		/// </summary>
		/// <param name="setup"></param>
		public InstallerSetup(IBuilderSetup setup) : this()
		{
			// ExternePackages, DummyPackages, Installationsordner, Sprachversion and
			// Windowsversion are taken by reference, so the builder and this setup share those
			// objects.
			SetupName = setup.SetupName;
			ExternePackages = setup.ExternePackages;
			Sprachversion = setup.Sprachversion;
			DummyPackages = setup.DummyPackages;
			IstUninstallSetup = setup.IstUnabhaengigesSetup;
			BuildnummerAnzeige = setup.BuildnummerAnzeige;
			Installationsordner = setup.Installationsordner;
			Versionsnummer = setup.Versionsnummer;
			RegistryKeyName = setup.RegistryKeyName;
			MindestVersionStandardXml = setup.MindestVersionStandardXml;
			IstUnabhaengigesSetup = setup.IstUnabhaengigesSetup;
			StandardXmlVersion = setup.StandardXmlVersion;
			UnterstuetzteElsterVersion = setup.UnterstuetzteElsterVersion;
			DbcheckerStartbar = setup.DbcheckerStartbar;
			ServerEinplatzWaehlbar = setup.ServerEinplatzWaehlbar;
			ZusatzOptionenWaehlbar = setup.ZusatzOptionenWaehlbar;
			IstEinzelInstallation = setup.IstEinzelInstallation;
			EinzelInstallationsName = setup.EinzelInstallationsName;
			OffeneProzessePruefen = setup.OffeneProzessePruefen;
			KopiereSetupExeBeiServerinstallation = setup.KopiereSetupExeBeiServerinstallation;

			// DatenbankEinstellungen is copied only when the builder has one; otherwise it stays
			// null.
			if (setup.DatenbankEinstellungen != null)
			{
				DatenbankEinstellungen = new DatenbankEinstellungen(setup.DatenbankEinstellungen);
			}

			// Each package is wrapped in a new PackageEinstellungen. A null Packages list on the
			// builder throws here.
			Packages = setup.Packages.Select(x => new PackageEinstellungen(x)).ToList();
			KompatibleSetupVersion = setup.KompatibleSetupVersion;
			MindestVersionText = setup.MindestVersionText;
			IstUninstallSetup = false;
			Windowsversion = setup.Windowsversion;
		}

		/// <summary>
		/// Uninstall-Konstruktor
		/// </summary>
		/// <param name="uninstallerSetup"></param>
		public InstallerSetup(UninstallerSetup uninstallerSetup) : base()
		{
			// This constructor does not chain to this(). The lists and Windowsversion keep their
			// initializer defaults, and DatenbankEinstellungen stays null.
			IstUninstallSetup = true;
			SetupName = uninstallerSetup.SetupName;
			Versionsnummer = uninstallerSetup.Versionsnummer;
			RegistryKeyName = uninstallerSetup.RegistryKeyName;
			BuildnummerAnzeige = uninstallerSetup.BuildnummerAnzeige;
			Sprachversion = uninstallerSetup.Sprachversion;
		}

		/// <summary>
		/// Logge den gesamten Inhalt des Objektbaumes.
		/// </summary>
		/// <param name="action">Die LoggerMethode</param>
		public void LogValues(Action<string> action)
		{
			// Starts at indent 0, so the top-level properties are written with one tab.
			PrintModel(this, GetType(), 0, action);
		}

		/// <summary>
		/// Log-Hilfsmethode
		/// </summary>
		/// <param name="model">Die Instanz</param>
		/// <param name="typeOfModel">Der Typ der Instanz</param>
		/// <param name="startIndent">Der Anfangintend</param>
		/// <param name="printMethod">Die Logmethode</param>
		private void PrintModel(object model, Type typeOfModel, int startIndent, Action<string> printMethod)
		{
			// Generic lists print their elements one level deeper. Non-generic ILists fall through
			// and print as objects.
			var list = model as System.Collections.IList;


			if (list != null && typeOfModel.IsGenericType)
			{
				int indent2 = startIndent + 1;

				// Each element is printed by its runtime type, so derived members show up too.
				foreach (var elem in list)
				{
					PrintModel(elem, elem.GetType(), indent2, printMethod);
				}

				// The list's own properties, such as Count, are not printed.
				return;
			}

			PropertyInfo[] props = typeOfModel.GetProperties();

			int indent = startIndent + 1;

			// Indexed properties are skipped because GetValue without arguments would throw on
			// them. Sorting by name keeps the log order stable between runs.
			foreach (var info in props.Where(x => x.CanRead && !x.GetIndexParameters().Any()).OrderBy(x => x.Name))
			{
				string indexes = new string('\t', indent);

				// Only these exact types print inline. Enums, Version, paths and nullable types
				// fall to the nested branch and are expanded into their properties.
				if (info.PropertyType == typeof(string)
					|| info.PropertyType == typeof(bool)
					|| info.PropertyType == typeof(short)
					|| info.PropertyType == typeof(int)
					|| info.PropertyType == typeof(long)
					|| info.PropertyType == typeof(double)
					|| info.PropertyType == typeof(decimal))
				{
					printMethod.Invoke($"{indexes}{info.Name}: {info.GetValue(model, null)}");
				}
				else
				{
					printMethod.Invoke(string.Empty);
					printMethod.Invoke(indexes + info.Name);

					var value = info.GetValue(model, null);

					// Null values print "NULL" instead of a Start/Ende block.
					if (value == null)
					{
						printMethod.Invoke(indexes + "NULL");
					}
					else
					{
						printMethod.Invoke(indexes + "Start -----------------------");
						// Nested objects share the parent's indent value, which PrintModel then
						// increases by one. Example: parent at 1 tab, children at 2 tabs.
						PrintModel(value, value.GetType(), indent, printMethod);
						printMethod.Invoke(indexes + "Ende -----------------------");
						printMethod.Invoke(string.Empty);
					}
				}
			}
		}
	}
}
