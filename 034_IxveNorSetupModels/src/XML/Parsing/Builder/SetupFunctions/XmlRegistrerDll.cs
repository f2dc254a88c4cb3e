/*
 * Setup function read from RegistriereDll items, holding only the file name and folder attributes.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlRegistrerDll: XmlSetupFunction
    {
        [XmlAttribute("Dateiname")]
        public string Filename { get; set; }
        [XmlAttribute("Pfad")]
        public string Path { get; set; }
    }
}
