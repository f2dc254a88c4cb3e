/*
 * Setup function read from a VerschiebeDatei item, giving source and target paths, a condition and
 * an AsCopy flag as attribute strings.
 */
using System.Xml.Serialization;


namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlMoveFile : XmlSetupFunction
    {
        [XmlAttribute("Bedingung")]
        public string Condition { get; set; }
        [XmlAttribute("Quellpfad")]
        public string SourcePath { get; set; }
        [XmlAttribute("Zielpfad")]
        public string TargetPath { get; set; }
        [XmlAttribute("AlsKopie")]
        public string AsCopy { get; set; }
    }
}
