/*
 * Holds a string key and value written as XML attributes, with a public parameterless constructor
 * for deserialization.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Share.Models.Serialisierung
{
	public class KeyValuePair
	{
		public KeyValuePair(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public KeyValuePair()
		{

		}

		[XmlAttribute]
		public string Key { get; set; }

		[XmlAttribute]
		public string Value { get; set; }
	}
}
