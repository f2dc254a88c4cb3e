/*
 * Setup function read from a WindowsService item, giving an action, the service name and the
 * service executable's path as attribute strings.
 */
using System.Xml.Serialization;


namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlWindowsService : XmlSetupFunction
    {
        [XmlAttribute("Aktion")]
        public string Action { get; set; }
        [XmlAttribute("ServiceName")]
        public string Servicename { get; set; }
        [XmlAttribute("ServiceExePfad")]
        public string ServiceExePath { get; set; }


    }
}
