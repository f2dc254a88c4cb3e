/*
 * Setup function read from a RegistriereAssembly item. It gives the assembly's file name and
 * folder, a framework version and architecture, start parameters and a condition, all left as raw
 * attribute text.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlRegisterAssembly : XmlSetupFunction
    {
        [XmlAttribute("Bedingung")]
        public string Condition { get; set; }
        [XmlAttribute("Dateiname")]
        public string Filename { get; set; }
        [XmlAttribute("Pfad")]
        public string Path { get; set; }
        [XmlAttribute("FrameworkVersion")]
        public string FrameworkVersion { get; set; }
        [XmlAttribute("FrameworkArchitektur")]
        public string DotNetFrameworkArchitecture { get; set; }
        [XmlAttribute("StartParameter")]
        public string StartParameter { get; set; }
    }
}
