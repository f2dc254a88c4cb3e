/*
 * Setup function read from DeregistriereDll items, holding only file name and folder attributes.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlUnregisterDll : XmlSetupFunction
    {
        [XmlAttribute("Dateiname")]
        public string Filename { get; set; }
        [XmlAttribute("Pfad")]
        public string Path { get; set; }
    }
}
