/*
 * Describes one setup function, together with the flags that say whether it runs on install or
 * uninstall, whether it runs before or after, and an optional condition. All its values are
 * written as XML attributes.
 */
using IxveNor.Setup.Share.Enum;
using System.Xml.Serialization;

namespace IxveNor.Setup.Share.Models.Packages
{
	public class SetupFunktion
	{
		/// <summary>
		/// All flags default to false and the condition defaults to null, so naming only the
		/// function gives an entry that runs at neither phase.
		/// </summary>
		public SetupFunktion(SetupFunktionen funktion, bool beiInstallation = false, bool beiDeinstallation = false, bool davor = false, bool danach = false, string bedingung = null)
		{
			Name                   = funktion;
			BeiInstallation        = beiInstallation;
			BeiDeinstallation      = beiDeinstallation;
			Danach                 = danach;
			Davor                  = davor;
			Bedingung              = bedingung;
		}

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create the object when reading
		/// XML.
		/// </summary>
		public SetupFunktion()
		{

		}

		[XmlAttribute]
		public SetupFunktionen Name              { get; set; }
		[XmlAttribute]
		public bool            BeiInstallation   { get; set; }
		[XmlAttribute]
		public bool            BeiDeinstallation { get; set; }
		[XmlAttribute]
		public bool            Davor             { get; set; }
		[XmlAttribute]
		public bool            Danach            { get; set; }
		[XmlAttribute]
		public string          Bedingung         { get; set; }
	}
}
