using System;

namespace IxveNor.Setup.Models.Setup
{
	/// <summary>
	/// Eintrag im Registry für eine einzelne Paketinformation.
	/// </summary>
	public class InstallationRegistryKey
	{
		/// <summary>
		/// Gibt an wo das Paket installiert wurde.
		/// Führender Registry-key.
		/// </summary>
		public string Installationspfad { get; set; }

		/// <summary>
		/// Gibt Datum der Installation an.
		/// Führender Registry-key.
		/// </summary>
		public DateTime Installationsdatum { get; set; }

		/// <summary>
		/// Eindeutiger Schlüsselname des Produktes in der MSI Installation.
		/// </summary>
		public string Name { get; set; }
	}
}
