/*
 * Setup function read from a FuehreDateiAus item. It names the file and folder to run and its
 * start parameters, with flags for COM-server registration, server installation and waiting for
 * exit. None of these strings is parsed here.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlExecuteFile : XmlSetupFunction
    {
        [XmlAttribute("Bedingung")]
        public string Condition { get; set; }
        [XmlAttribute("Dateiname")]
        public string Filename { get; set; }
        [XmlAttribute("Pfad")]
        public string Path { get; set; }
        [XmlAttribute("NurWennComServerRegistrierung")]
        public string OnlyByComServerRegistration { get; set; }
        [XmlAttribute("Serverinstallation")]
        public string AtServerinstallation { get; set; }
        [XmlAttribute("StartParameter")]
        public string StartParameter { get; set; }
        [XmlAttribute("AufBeendigungWarten")]
        public string WaitUntilFinished { get; set; }

    }

}
