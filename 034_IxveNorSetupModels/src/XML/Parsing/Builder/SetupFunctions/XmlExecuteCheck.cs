/*
 * Setup function read from a FuehrePruefungAus item, with a condition, file, parameter and version
 * as strings.
 */
using System.Xml.Serialization;
using IxveNor.Setup.Models.Enums.XmlVariables;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlExecuteCheck : XmlSetupFunction
    {
        [XmlAttribute("Bedingung")]
        public string Condition { get; set; }
        [XmlAttribute("Datei")]
        public string File { get; set; }
        /// <summary>
        /// Unlike the other attributes, Typ is parsed into the SetupCheckType enum, so a value
        /// matching no member makes XmlSerializer throw.
        /// </summary>
        [XmlAttribute("Typ")]
        public SetupCheckType CheckType { get; set; }
        [XmlAttribute("Parameter")]
        public string Parameter { get; set; }
        [XmlAttribute("Version")]
        public string Version { get; set; }
    }
}
