/*
 * Describes one installation, filled from an existing Installation in one of two ways. If that
 * installation already lists installed packages or products, its values are copied and each listed
 * item gets the install path and the matching app-data path. Otherwise, if it has a registry key,
 * the values are read from that key. If it has neither, the constructor assigns nothing.
 */
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;

namespace IxveNor.Setup.Share.Models.Packages.Instanzen
{
	public class EinmaligeInstallation : InstallationBasis
	{
		/// <summary>
		/// Parameterless construction starts with an empty product list so callers can add to it
		/// without a null check.
		/// </summary>
		public EinmaligeInstallation()
		{
			InstallierteProdukteInfos       = new List<PackageInfo>();
		}

		public EinmaligeInstallation(Installation installation, ISetupExternalMethods methoden)
		{
			// The copy branch is used only when at least one of the two lists has an entry; null
			// lists and empty lists both fall through to the registry branch.
			if (installation.InstalliertePackagesInfos?.Any() == true ||
				installation.InstallierteProdukteInfos?.Any() == true)
			{
				// Product, installation number and suite name are all set to the instance number,
				// not to separate source values.
				Produkt                     = installation.Instanznummer;
				Installationsnummer         = installation.Instanznummer;
				SuiteName                   = installation.Instanznummer;
				Instanznummer               = installation.Instanznummer;
				Version                     = installation.Version;
				Sprachversionen             = installation.Sprachversion;
				Installationspfad           = installation.Installationspfad;
				Installationsdatum          = installation.Installationsdatum;
				InstalliertePackagesInfos   = installation.InstalliertePackagesInfos;
				InstallierteProdukteInfos   = installation.InstallierteProdukteInfos;
				// Each list is checked separately, since either one may be null while the other
				// has entries.
				if (InstalliertePackagesInfos != null)
					foreach (var package in InstalliertePackagesInfos)
						package.SetInstallationspfade(Installationspfad, methoden.GetAppDataPath(Installationspfad));
				if (InstallierteProdukteInfos != null)
					foreach (var package in InstallierteProdukteInfos)
						package.SetInstallationspfade(Installationspfad, methoden.GetAppDataPath(Installationspfad));
			}
			else if (installation.RegistryKey != null)
			{
				// Starts with a fresh product list before reading the key, so LeseProduktEin has a
				// list to work on.
				InstallierteProdukteInfos   = new List<PackageInfo>();
				LiesWerteAusRegistrierung(installation.RegistryKey, methoden);
				LeseProduktEin(installation.RegistryKey);
			}
		}

		public string             Produkt                    { get; set; }
		public string             Installationsnummer        { get; set; }
		public string             SuiteName                  { get; set; }
		public string             SuitKeyName                { get; set; }
		public string             Sprachversionen            { get; set; }
		public string             InstanzProduktCode         { get; set; }
		/// <summary>
		/// True as soon as InstanzProduktCode holds any text; both null and "" give false.
		/// </summary>
		public bool               IstInstanzProdukt          => !string.IsNullOrEmpty(InstanzProduktCode);


		/// <summary>
		/// Reads the values one after another inside a single try block. If one read or parse
		/// throws, the fields read before it keep their values, the rest keep their old ones, and
		/// the error is only logged.
		/// </summary>
		private void LiesWerteAusRegistrierung(IRegistry key, IExternalMethods methoden)
		{
			try
			{
				var produktname = HoleKeyValue(key, SetupRegistryWert.Produktname);
				// An empty or missing product name becomes "Unbekannt", so Produkt is never left
				// empty on this path.
				produktname  = string.IsNullOrEmpty(produktname) ? "Unbekannt" : produktname;
				Produkt      = produktname;
				Productcode  = HoleKeyValue(key, SetupRegistryWert.Productcode);

				Installationsnummer = HoleKeyValue(key, SetupRegistryWert.Installationsnummer);
				SuiteName = HoleKeyValue(key, SetupRegistryWert.SuiteName);
				Instanznummer = HoleKeyValue(key, SetupRegistryWert.Instanznummer);
				InterneVersion = HoleKeyValue(key, SetupRegistryWert.InterneVersion);
				Version = HoleKeyValue(key, SetupRegistryWert.Version);
				Sprachversionen = HoleKeyValue(key, SetupRegistryWert.Sprachversion);
				Installationspfad = new ComparablePath(HoleKeyValue(key, SetupRegistryWert.Installationspfad));
				// The date is parsed with de-DE rules, so the stored text must be in
				// day.month.year order. A missing or malformed value throws here and ends up in
				// the catch below.
				Installationsdatum = DateTime.Parse(HoleKeyValue(key, SetupRegistryWert.Installationsdatum), new CultureInfo("de-DE"));
			}
			catch (Exception ex)
			{
				methoden.Logging.Exception("Fehler beim Einlesen eines Registrykeys \"" + key.Name + "\": " + ex.Message, ex);
			}
		}
	}
}
