/*
 * Data for a setup step that moves a file from a source to a target path, or copies it when AsCopy
 * is set.
 */
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  public class MoveFile : SetupFunction {
    [BsonField("Quellpfad")]
    public ComparablePath SourcePath { get; set; }
    [BsonField("Zielpfad")]
    public ComparablePath TargetPath { get; set; }
    [BsonField("AlsKopie")]
    public bool AsCopy { get; set; }
  }
}
