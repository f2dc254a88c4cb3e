/*
 * Data for a setup step that deletes a directory, stored by LiteDB under German field names, with
 * a success flag, a server-only switch and file extensions to ignore.
 */
using System.Collections.Generic;
using LiteDB;

namespace IxveNor.Setup.Models.XML.Functions {
  public class DeleteDirectory : SetupFunction {
    [BsonField("Pfad")]
    public ComparablePath Path { get; set; }
    [BsonField("Ordnername")]
    public string DirectoryName { get; set; }
    [BsonField("MussErfolgreichSein")]
    public bool MustBeSuccessfull { get; set; }
    [BsonField("NurWennServerInstallation")]
    public bool OnlyWhenServerInstallation { get; set; }
    [BsonField("IgnoreFileExtensions")]
    public List<string> IgnoreFileExtensions { get; set; }
  }
}
