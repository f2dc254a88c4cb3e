/*
 * Describes one INI entry to write: file name, folder, section, key, value and an overwrite flag,
 * stored as XML attributes.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Share.Models.Packages
{
	public class IniFileDefinition
	{
		/// <summary>
		/// The second argument, ordner, goes to Directory, eintragName goes to Key and wert goes to
		/// Value. Overwrite stays false.
		/// </summary>
		public IniFileDefinition(string name, string ordner, string section, string eintragName, string wert)
		{
			Name = name;
			Section = section;
			Key = eintragName;
			Value = wert;
			Directory = ordner;
		}

		/// <summary>
		/// A null source leaves every property at its default. Condition is never copied.
		/// </summary>
		public IniFileDefinition(IniFileDefinition iniFileDefinition)
		{
			if (iniFileDefinition != null)
			{
				Name = iniFileDefinition.Name;
				Directory = iniFileDefinition.Directory;
				Section = iniFileDefinition.Section;
				Key = iniFileDefinition.Key;
				Value = iniFileDefinition.Value;
				Overwrite = iniFileDefinition.Overwrite;
			}
		}

		public IniFileDefinition() {}

		[XmlAttribute]
		public string Directory { get; set; }

		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Section { get; set; }

		[XmlAttribute]
		public string Key { get; set; }

		[XmlAttribute]
		public string Value { get; set; }

		[XmlAttribute]
		public bool Overwrite { get; set; }

		/// <summary>
		/// Condition is excluded from XML serialization, so it is empty again after an XML round
		/// trip.
		/// </summary>
		[XmlIgnore]
		public string Condition { get; set; }
	}
}
