using LiteDB;
using IxveNor.Setup.Models.Enums.XmlVariables;

namespace IxveNor.Setup.Models.XML
{
	/// <summary>
	/// A setup variable. Its value comes from Value (which may name other variables between
	/// VariableChar), from a registry key (Root, Key, SearchedValue) or from a function; Result
	/// holds the value once it is resolved.
	/// </summary>
	public class Variable
	{
		[BsonField("Name")]
		public string Name { get; set; }

		[BsonField("Wert")]
		public string Value { get; set; }

		[BsonField("Ergebnis")]
		public string Result { get; set; }

		/// <summary>
		/// Marks the variable's name inside a text: "$name$".
		/// </summary>
		[BsonField("Variablenzeichen")]
		public char VariableChar { get; set; } = '$';

		[BsonField("GrossKleinschreibungIgnorieren")]
		public bool CaseInsensitiv { get; set; }

		[BsonField("Bedingung")]
		public string Condition { get; set; }

		[BsonField("IstVerzeichnis")]
		public bool IsDirectory { get; set; }

		[BsonField("Format")]
		public Format Format { get; set; }

		/// <summary>
		/// Characters trimmed from the resolved value.
		/// </summary>
		[BsonField("Trim")]
		public string Trim { get; set; }

		[BsonField("Funktion")]
		public string Function { get; set; }

		[BsonIgnore]
		public bool GetResultViaFunction => !string.IsNullOrEmpty(Function);

		[BsonField("Schlüssel")]
		public string Key { get; set; }

		[BsonField("Root")]
		public string Root { get; set; }

		[BsonField("ErgebnisTyp")]
		public RegistryKeySearchType ResultType { get; set; }

		[BsonField("GesuchterWert")]
		public string SearchedValue { get; set; }

		[BsonField("Version")]
		public string Version { get; set; }

		[BsonField("Is64bit")]
		public string Is64bit { get; set; }

		[BsonField("Runtime")]
		public string Runtime { get; set; }

		[BsonField("AenderbarInSetup")]
		public bool CanBeChangedAtRuntime { get; set; }

		[BsonField("Anzeigename")]
		public string DisplayName { get; set; }

		[BsonField("Standardpfad")]
		public string DefaultPath { get; set; }
	}
}
