/*
 * Data for a setup step on a Windows service: its name, its executable path and an action given as
 * free text.
 */
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  public class WindowsServiceFunction : SetupFunction {
    [BsonField("ServiceName")]
    public string ServiceName { get; set; }
    [BsonField("ServiceExePfad")]
    public ComparablePath ServiceExePath { get; set; }
    [BsonField("Aktion")]
    public string Action { get; set; }
  }
}
