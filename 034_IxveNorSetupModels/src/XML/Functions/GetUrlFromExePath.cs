/*
 * Data for a setup step holding one executable path, stored as ExeDateiPfad.
 */
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  public class GetUrlFromExePath : SetupFunction {
    [BsonField("ExeDateiPfad")]
    public ComparablePath ExeFilePath { get; set; }
  }
}
