using LiteDB;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Builder;
using System;

namespace IxveNor.Setup.Share.Models.Setup
{
	/// <summary>
	/// Uninstall settings. An InstallerSetup can be built from them with IstUninstallSetup set to
	/// true.
	/// </summary>
	public class UninstallerSetup : IUninstallerSetup
	{
		/// <summary>
		/// Standardkonstruktor
		/// </summary>
		public UninstallerSetup() : base()
		{

		}

		/// <summary>
		/// Konstruktor für die externe Methodensammlung
		/// </summary>
		/// <param name="methoden"></param>
		public UninstallerSetup(IExternalMethods methoden) : this()
		{
			Methoden = methoden;
		}

		/// <summary>
		/// Konstruktor für den Builder
		/// </summary>
		/// <param name="setup"></param>
		public UninstallerSetup(IBuilderSetup setup) : this()
		{
			// Only these five values are taken from the builder. Methoden stays null.
			SetupName = setup.SetupName;
			BuildnummerAnzeige = setup.BuildnummerAnzeige;
			Versionsnummer = setup.Versionsnummer;
			RegistryKeyName = setup.RegistryKeyName;
			Sprachversion = setup.Sprachversion;
		}

		/// <summary>
		/// Die Methodensammlung
		/// </summary>
		[BsonIgnore]
		public IExternalMethods Methoden { get; set; }

		/// <summary>
		/// Der Setupname
		/// </summary>
		public string SetupName { get; set; }


		/// <summary>
		/// Die Buildnummer anzeigen?
		/// </summary>
		public bool BuildnummerAnzeige { get; set; }

		/// <summary>
		/// Die Versionsnummer
		/// </summary>
		public string Versionsnummer { get; set; }

		/// <summary>
		/// Der Registry-Keyname
		/// </summary>
		public string RegistryKeyName { get; set; }

		/// <summary>
		/// Die Sprachversion
		/// </summary>
		public XmlSprachversion Sprachversion { get; set; }

		/// <summary>
		/// Die Versionsnummer
		/// </summary>
		[BsonIgnore]
		public Version Version
		{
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
	}
}
