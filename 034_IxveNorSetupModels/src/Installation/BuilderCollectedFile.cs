using System.Collections.Generic;
using LiteDB;

namespace IxveNor.Setup.Models.Installation
{
	/// <summary>
	/// Container-Klasse für eine Datei, spezifisch zum Builden von Installationen.
	/// </summary>
	public class BuilderCollectedFile : CollectedFile
	{
		/// <summary>
		/// Varianten in denen diese eine Datei vorkommt.
		/// <para/>Wird nicht in der Datenbank gespeichert.
		/// </summary>
		[BsonIgnore]
		public List<string> InVariants { get; set; } = new List<string>();
		
		/// <summary>
		/// Lokalisationen in denen diese eine Datei vorkommt.
		/// <para/>Wird nicht in der Datenbank gespeichert.
		/// </summary>
		[BsonIgnore]
		public List<string> InLocalizations { get; set; } = new List<string>();
	}
}
