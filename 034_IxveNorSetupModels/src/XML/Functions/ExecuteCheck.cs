/*
 * Data for a setup check of a given SetupCheckType on a file, with a free-text parameter and a
 * version string.
 */
using LiteDB;
using IxveNor.Setup.Models.Enums.XmlVariables;

namespace IxveNor.Setup.Models.XML.Functions {
  public class ExecuteCheck : SetupFunction {
    [BsonField("Datei")]
    public ComparablePath File { get; set; }
    [BsonField("Typ")]
    public SetupCheckType CheckType { get; set; }
    [BsonField("Parameter")]
    public string Parameter { get; set; }
    [BsonField("Version")]
    public string Version { get; set; }
  }
}
