using LiteDB;
using IxveNor.Setup.Models.Enums;

namespace IxveNor.Setup.Models.XML
{
	/// <summary>
	/// Base of the setup functions: which function it is and the phases it runs in.
	/// </summary>
	public class SetupFunction
	{
		[BsonField("Name")]
		public SetupFunktionen Name { get; set; }

		[BsonField("Bedingung")]
		public string Condition { get; set; }

		[BsonField("Davor")]
		public bool Before { get; set; }

		[BsonField("Danach")]
		public bool After { get; set; }

		[BsonField("AmBeginn")]
		public bool AtStart { get; set; }

		[BsonField("AmEnde")]
		public bool AtEnd { get; set; }

		[BsonField("BeiInstallation")]
		public bool ExecuteAtInstallation { get; set; }

		[BsonField("BeiDeinstallation")]
		public bool ExecuteAtUninstallation { get; set; }
	}
}
