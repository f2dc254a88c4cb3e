using System;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Models.Setup.Legacy
{ 
	/// <summary>
	/// Diese Klasse beinhaltet einen einzelnen Legacy-Eintrag für eine Paketinformation im Windows-Uninstall-Standardeintrag
	/// einer Install-shield-Installation.
	/// </summary>
	public class SlMobileInstallShieldInstallation
	{
		/// <summary>
		/// Installationspfad.
		/// </summary>
		public IComparablePath InstallPath { get; set; }

		/// <summary>
		/// Installationsdatum.
		/// </summary>
		public DateTime InstallDate { get; set; }

		/// <summary>
		/// Versionsnummer der letzten Installation.
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// Intern verwendete Versionsnummer.
		/// </summary>
		public string InternVersion { get; set; }

		/// <summary>
		/// Name des Produktes.
		/// </summary>
		public string DisplayName { get; set; }
	}
}
