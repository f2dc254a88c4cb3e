using System;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Models.Setup
{
	/// <summary>
	/// Diese Klasse beinhaltet einen einzelnen Legacy-Eintrag für eine Paketinformation im Windows-Uninstall-Standardeintrag (MSI).
	/// </summary>
	public class LegacyInstallationInformation
	{
		/// <summary>
		/// Gibt an wo das Paket installiert wurde.
		/// </summary>
		public IComparablePath Installationspath { get; set; }

		/// <summary>
		/// Gibt Datum der Installation an.
		/// </summary>
		public DateTime Installationdate { get; set; }
		
		/// <summary>
		/// Gibt die Version der Installation an.
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// Gibt an ob es sich um eine Serverinstallation handelt.
		/// </summary>
		public bool IsServerInstallation { get; set; }

		/// <summary>
		/// Gibt die Sprachversion der Installation an.
		/// </summary>
		public string Localization { get; set; }

		/// <summary>
		/// Produkt-Name. Nötig zum Mapping von Install-shield-Installationen.
		/// </summary>
		public string ProductName { get; set; }

		/// <summary>
		/// Intern verwendete Version. Nötig zum Mapping von Install-shield-Installationen.
		/// </summary>
		public string InternVersion { get; set; }

		/// <summary>
		/// Standardversion der Produkt-Xml-Datei der letzten Installation.
		/// </summary>
		public int StandardXmlVersion { get; set; }

		/// <summary>
		/// Gibt an ob die Information zur Standard-Xml-Datei vorhanden sind.
		/// </summary>
		public bool HasStandardXmlVersion => StandardXmlVersion > -1;

		/// <summary>
		/// Gibt zurück ob die Installation ein mobile-Produkt installiert hat.
		/// </summary>
		public bool IsMobile { get; set; }

		/// <summary>
		/// Gibt an ob die Installation ein COBRA-Produkt installiert hat.
		/// </summary>
		public bool IsCobra { get; set; }

		/// <summary>
		/// Throws a NullReferenceException when Installationspath is null, because NormalizedPath
		/// is read without a null check. The leading blank lines set each record apart when several
		/// are written one after another. Only path, product, date, server flag, version and
		/// language are printed; IsMobile, IsCobra and the Xml version are left out.
		/// Installationdate uses the current culture's date format.
		/// </summary>
		public override string ToString() => $"\r\n\r\nInstallationspfad:  {Installationspath.NormalizedPath}\r\nProdukt:             {ProductName}\r\n"
			+ $"Installationsdatum: {Installationdate}\r\n" +
			                                     $"Serverinstallation: {IsServerInstallation}\r\n" +
			                                     $"Version:            {Version}\r\n" +
			                                     $"Sprachversion:      {Localization}\r\n";
	}
}
