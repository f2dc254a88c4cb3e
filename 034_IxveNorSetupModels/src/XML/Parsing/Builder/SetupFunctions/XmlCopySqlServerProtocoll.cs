/*
 * Setup function read from SqlServerProtokollKopieren items, carrying only a source path
 * attribute.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlCopySqlServerProtocoll: XmlSetupFunction
    {
        [XmlAttribute("QuellPfad")]
        public string QuellPfad { get; set; }
    }
}
