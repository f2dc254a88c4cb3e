using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  /// <summary>
  /// Removes the Assembly from the registry
  /// </summary>
  public class UnregisterDll : SetupFunction {
    [BsonField("Pfad")]
    public ComparablePath Path { get; set; }
    [BsonField("Dateiname")]
    public ComparablePath Filename { get; set; }
  }
}
