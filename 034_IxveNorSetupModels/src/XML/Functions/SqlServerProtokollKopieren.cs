/*
 * Data for a setup step holding only a source path, stored as QuellPfad.
 */
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  public class SqlServerProtokollKopieren : SetupFunction {
    [BsonField("QuellPfad")]
    public ComparablePath QuellPfad { get; set; }
  }
}
