using System.Xml.Serialization;
using LiteDB;

namespace IxveNor.Setup.Models.XML
{
	/// <summary>
	/// A Windows registry value written by a package.
	/// </summary>
	public class RegistryValue
	{
		[XmlAttribute]
		[BsonField("Root")]
		public string Root { get; set; }

		[XmlAttribute]
		[BsonField("Key")]
		public string Key { get; set; }

		[XmlAttribute]
		[BsonField("Name")]
		public string Name { get; set; }

		[XmlAttribute]
		[BsonField("Type")]
		public string Type { get; set; }

		[XmlAttribute]
		[BsonField("Value")]
		public string Value { get; set; }

		[XmlIgnore]
		[BsonField("Bedingung")]
		public string Condition { get; set; }

		/// <summary>
		/// A permanent value stays when the package is uninstalled.
		/// </summary>
		[XmlIgnore]
		[BsonField("Permanent")]
		public bool Permanent { get; set; }
	}
}
