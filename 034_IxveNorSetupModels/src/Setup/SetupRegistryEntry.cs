using System;

namespace IxveNor.Setup.Models.Setup
{
	/// <summary>
	/// Enthält eine einzelne Installationsinformation aus der Registry.
	/// </summary>
	public class SetupRegistryEntry
	{
		/// <summary>
		/// Registry-Eintrag in der die Informationen zur Installation stehen.
		/// </summary>
		public string RegistryPath { get; set; }
		
		/// <summary>
		/// Installationsnummer der Instanz wenn eine solche vorhanden ist, ansonsten 0 oder -1.
		/// </summary>
		public int InstanceNumber { get; set; }

		/// <summary>
		/// Name des RegistrySchlüssels in der Installation.
		/// </summary>
		public string RegistryKeyName { get; set; }
		
		/// <summary>
		/// Pfad zum Installationsordner.
		/// </summary>
		public ComparablePath InstallationPath { get; set; }

		/// <summary>
		/// Datum der letzten Installation des Programmes.
		/// </summary>
		public DateTime LastInstallationAt { get; set; }

		/// <summary>
		/// Gibt an ob das Produkt eine durchnummerierte Instanz ist.
		/// </summary>
		public bool IsNumberedInstance => InstanceNumber > 0;
	}
}
