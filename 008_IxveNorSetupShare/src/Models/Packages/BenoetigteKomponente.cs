/*
 * Describes a required component by its source path, condition string, start parameters and
 * display name, all set after construction.
 */
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Packages
{
	public class BenoetigteKomponente
	{
		public ComparablePath QuellPfad { get; set; }

		public string Bedingung { get; set; }

		public string StartParameter { get; set; }

		public string Anzeigename { get; set; }

		public BenoetigteKomponente()
		{

		}
	}
}
