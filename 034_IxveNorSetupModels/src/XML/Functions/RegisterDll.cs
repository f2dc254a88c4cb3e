/*
 * Data for a setup step naming a DLL by folder and file name, stored by LiteDB.
 */
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  public class RegisterDll : SetupFunction {
    [BsonField("Pfad")]
    public ComparablePath Path { get; set; }
    [BsonField("Dateiname")]
    public ComparablePath Filename { get; set; }
  }
}
