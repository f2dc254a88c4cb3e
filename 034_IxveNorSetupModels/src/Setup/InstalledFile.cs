using System.Xml.Serialization;
using LiteDB;
using IxveNor.Setup.Models.Enums.Setup;

namespace IxveNor.Setup.Models.Setup
{
	/// <summary>
	/// Informationsobjekt für eine einzelne installierte Datei.
	/// </summary>
	[XmlType(TypeName = "string")]
	public class InstalledFile
	{
		/// <summary>
		/// Gibt an als welcher Typ der Pfad vorliegt.
		/// </summary>
		[XmlAttribute(AttributeName = "PfadTyp")]
		[BsonField("PfadTyp")]
		public InstalledFilePathType PathType { get; set; }

		/// <summary>
		/// Einziger Wert zur Serialisierung. Damit erscheint der Pfad direkt als Text des Elements.
		/// </summary>
		[XmlText]
		public string InternPath { get; set; }

		/// <summary>
		/// Pfad der Datei als <see cref="ComparablePath"/>.
		/// </summary>
		[BsonIgnore]
		public ComparablePath Path => new ComparablePath(InternPath);

		/// <summary>
		/// Hash der Datei. Soll verwendet werden um zu schauen ob sich eine Datei verändert hat.
		/// </summary>
		[XmlAttribute("FileHash")]
		[BsonField("FileHash")]
		public string FileHash { get; set; }
	}
}
