/*
 * Data for a setup step that deletes a file, given as folder and file name, with a server-only
 * switch.
 */
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  public class DeleteFile : SetupFunction {
    [BsonField("Pfad")]
    public ComparablePath Path { get; set; }
    [BsonField("Dateiname")]
    public ComparablePath FileName { get; set; }
    [BsonField("NurWennServerInstallation")]
    public bool OnlyWhenServerInstallation { get; set; }
  }
}
