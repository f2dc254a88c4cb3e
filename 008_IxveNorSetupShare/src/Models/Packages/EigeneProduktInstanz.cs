/*
 * Records one installed product instance: its suite name, installation path, the condition string
 * that marks it installed, and its installed version.
 */
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Packages
{
	public class EigeneProduktInstanz
	{
		public EigeneProduktInstanz()
		{
			
		}

		/// <summary>
		/// Only this constructor sets Deinstallierbar to true. The parameterless one leaves it
		/// false.
		/// </summary>
		public EigeneProduktInstanz(string suiteName, ComparablePath installationspfad, string installiertWenn, string installierteVersion)
		{
			SuiteName = suiteName;
			Installationspfad = installationspfad;
			Deinstallierbar = true;
			InstalliertWenn = installiertWenn;
			InstallierteVersion = installierteVersion;
		}
		
		public ComparablePath Installationspfad { get; set; }

		public string SuiteName { get; set; }

		public bool Deinstallierbar { get; set; }

		public string InstalliertWenn { get; set; }

		public string InstallierteVersion { get; set; }
	}
}
