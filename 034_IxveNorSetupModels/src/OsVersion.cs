using LiteDB;

namespace IxveNor.Setup.Models
{
	/// <summary>
	/// A Windows version by its major, minor and build number.
	/// </summary>
	public class OsVersion
	{
		[BsonField("Major")]
		public int Major { get; set; }

		[BsonField("Minor")]
		public int Minor { get; set; }

		[BsonField("Build")]
		public int Build { get; set; }
	}
}
