using System.Xml.Serialization;

namespace IxveNor.Setup.Share.Models.Serialisierung
{
	/// <summary>
	/// Adds a third XML attribute, Variable, to the key/value pair set through the base
	/// constructor.
	/// </summary>
	public class KeyValueVariable : KeyValuePair
	{
		public KeyValueVariable(string key, string value, string variable) : base(key, value)
		{
			Variable = variable;
		}

		private KeyValueVariable()
		{

		}

		[XmlAttribute]
		public string Variable { get; set; }
	}
}
