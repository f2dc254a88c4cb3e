/*
 * Data for a setup step that pairs an XML file path with an expected version string and a
 * server-only switch.
 */
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  public class TestXmlVersion : SetupFunction {
    [BsonField("DateiPfad")]
    public ComparablePath FilePath { get; set; }
    [BsonField("Version")]
    public string Version { get; set; }
    [BsonField("NurWennServerInstallation")]
    public bool OnlyWhenServerInstallation { get; set; }
  }
}
