using System.Collections.Generic;
using LiteDB;

namespace IxveNor.Setup.Models
{
	/// <summary>
	/// The Windows versions a setup runs on: a minimum version plus exceptions.
	/// </summary>
	public class Windowsversion
	{
		[BsonField("Mindestversion")]
		public OsVersion MinimumVersion { get; set; } = new OsVersion();

		[BsonField("Versionsausnahmen")]
		public List<OsVersion> Exceptions { get; set; } = new List<OsVersion>();
	}
}
