/*
 * Describes a program to run, with its source path, condition string, start parameters and display
 * name; PackageSettings keeps a list of these as PreRequisits.
 */
using LiteDB;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Models.Installation
{
    public class ExecutableFile
    {
        [BsonField("QuellPfad")]
        public ComparablePath SourcePath { get; set; }

        [BsonField("Bedingung")]
        public string Condition { get; set; }

        [BsonField("StartParameter")]
        public string Parameter { get; set; }

        [BsonField("Anzeigename")]
        public string DisplayName { get; set; }
    }
}
