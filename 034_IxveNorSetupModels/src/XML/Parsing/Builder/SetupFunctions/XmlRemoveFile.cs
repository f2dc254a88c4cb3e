/*
 * Setup function read from an EntferneDatei item, naming the file and folder to delete, with a
 * condition and a server-installation flag.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlRemoveFile : XmlSetupFunction
    {
        [XmlAttribute("Bedingung")]
        public string Condition { get; set; }
        [XmlAttribute("Dateiname")]
        public string Filename { get; set; }
        [XmlAttribute("Pfad")]
        public string Path { get; set; }
        [XmlAttribute("Serverinstallation")]
        public string AtServerinstallation { get; set; }
    }

}
