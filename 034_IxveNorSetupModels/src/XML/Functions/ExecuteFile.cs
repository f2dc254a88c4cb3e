/*
 * Data for a setup step that runs a file from a folder with start parameters, stored by LiteDB.
 */
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  public class ExecuteFile : SetupFunction {
    [BsonField("Pfad")]
    public ComparablePath Path { get; set; }
    [BsonField("Dateiname")]
    public ComparablePath Filename { get; set; }
    [BsonField("StartParameter")]
    public string Parameter { get; set; }
    /// <summary>
    /// All three switches are nullable, so an unset value stays null instead of reading as false.
    /// </summary>
    [BsonField("NurWennComServerRegistrierung")]
    public bool? OnlyWhenComServerShouldBeRegistered { get; set; }
    [BsonField("NurWennServerInstallation")]
    public bool? OnlyWhenServerInstallation { get; set; }
    [BsonField("AufBeendigungWarten")]
    public bool? WaitUntilFinished { get; set; }
  }
}
