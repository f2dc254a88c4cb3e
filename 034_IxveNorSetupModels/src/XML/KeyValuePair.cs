using System.Xml.Serialization;
using LiteDB;

namespace IxveNor.Setup.Models.XML
{
	/// <summary>
	/// A text per key, e.g. a display name per culture.
	/// </summary>
	public class KeyValuePair
	{
		[XmlAttribute]
		[BsonField("Key")]
		public string Key { get; set; }

		[XmlAttribute]
		[BsonField("Value")]
		public string Value { get; set; }
	}
}
