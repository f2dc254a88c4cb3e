using IxveNor.Setup.Share.Models.Setup.Kontakt;

namespace IxveNor.Setup.Share.Models.Setup
{
	public class XmlSprachversion
	{
		public XmlSprachversion()
		{

		}

		/// <summary>
		/// The display name argument is stored in AlternativerFirmenname. Omitted optional values
		/// stay null.
		/// </summary>
		public XmlSprachversion(string name, string kuerzel, string umwandelbarIn = null, string kultur = null, string anzeigename = null)
		{
			Name = name;
			Kuerzel = kuerzel;
			UmwandelbarIn = umwandelbarIn;
			Kultur = kultur;
			AlternativerFirmenname = anzeigename;
		}

		/// <summary>
		/// Das Kürzel/Zahl der Sprache
		/// </summary>
		public string Kuerzel { get; set; }

		/// <summary>
		/// Der Name der Sprache
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Darf in diese Sprache umgewandelt werden
		/// </summary>
		public string UmwandelbarIn { get; set; }

		/// <summary>
		/// Die Kultur der Sprache, z.B. de-DE
		/// </summary>
		public string Kultur { get; set; }

		/// <summary>
		/// Alternativer Firmenname (z.B. für die Pakete)
		/// </summary>
		public string AlternativerFirmenname { get; set; }

		/// <summary>
		/// Die Kontaktleiste mit Zeilen und Links
		/// </summary>
		public Kontakt.Kontakt KontaktLeiste { get; set; }
	}
}
