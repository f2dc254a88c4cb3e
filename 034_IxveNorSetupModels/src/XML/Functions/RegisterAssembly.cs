/*
 * Stored by LiteDB under German field names: folder, file name, start parameters, and the
 * framework version and architecture.
 */
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  /// <summary>
  /// Registriert eine .net COM-Assembly
  /// </summary>
  public class RegisterAssembly : SetupFunction {
    [BsonField("Pfad")]
    public ComparablePath Path { get; set; }
    [BsonField("Dateiname")]
    public ComparablePath Filename { get; set; }
    [BsonField("StartParameter")]
    public string Parameter { get; set; }

    /// <summary>
    /// Both framework values are plain strings; nothing here checks their format.
    /// </summary>
    [BsonField("FrameworkVersion")]
    public string FrameworkVersion { get; set; }
    [BsonField("FrameworkArchitektur")]
    public string DotNetFrameworkArchitecture { get; set; }
  }
}
