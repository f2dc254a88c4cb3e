/*
 * Attaches table name, abbreviations and a memo-extra-field flag to an entity class; GetAttribute
 * fetches them for a type.
 */
using System;
using System.Linq;

namespace IxveNor.Erp.Core.Attributes
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TableInformationAttribute : Attribute
	{
		public TableInformationAttribute(string tabellenName, string tabellenKuerzel, string nutzerVorgabenKuerzel, bool kannMemoExtraFelder)
		{
			TabellenName = tabellenName;
			TabellenKuerzel = tabellenKuerzel;
			NutzerVorgabenKuerzel = nutzerVorgabenKuerzel;
			KannMemoExtraFelder = kannMemoExtraFelder;
		}

		public string TabellenName { get; }

		public string TabellenKuerzel { get; }

		public string NutzerVorgabenKuerzel { get; }

		public bool KannMemoExtraFelder { get; }

		public static TableInformationAttribute GetAttribute(Type type)
		{
			// Inherited attributes count, so a subclass without its own attribute gets the one
			// from its base class; the result is null when no class in the chain has one.
			return type.GetCustomAttributes(typeof(TableInformationAttribute), true).Cast<TableInformationAttribute>().FirstOrDefault();
		}
	}
}
