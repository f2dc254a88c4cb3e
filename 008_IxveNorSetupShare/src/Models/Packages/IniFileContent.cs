/*
 * Models parsed INI data in three levels: a path maps to file content, content maps section names
 * to sections, and each section is a list of key/value entries.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.Setup.Share.Models.Packages
{
	public class IniFileContentFromPath : Dictionary<string, IniFileContent>
	{
		public IniFileContentFromPath()
			: base(StringComparer.OrdinalIgnoreCase)
		{

		}
	}

	public class IniFileContent : Dictionary<string, IniFileSection>
	{
		public IniFileContent()
			: base(StringComparer.OrdinalIgnoreCase)
		{

		}
	}

	/// <summary>
	/// Entries keep their insertion order and keys may repeat, unlike the case-insensitive path and
	/// section lookups above.
	/// </summary>
	public class IniFileSection : List<IniFileEntry>
	{
		public IniFileSection()
			: base()
		{

		}
	}

	public class IniFileEntry
	{
		public IniFileEntry(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public string Key { get; set; }

		public string Value { get; set; }
	}
}
