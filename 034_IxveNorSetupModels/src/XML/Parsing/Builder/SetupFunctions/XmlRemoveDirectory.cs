/*
 * Setup function read from an EntferneOrdner item. It holds the folder name, path, condition,
 * server-installation flag and must-succeed flag as strings.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlRemoveDirectory : XmlSetupFunction
    {
        [XmlAttribute("Bedingung")]
        public string Condition { get; set; }
        [XmlAttribute("Ordnername")]
        public string DirectoryName { get; set; }
        [XmlAttribute("Pfad")]
        public string Path { get; set; }
        [XmlAttribute("Serverinstallation")]
        public string AtServerinstallation { get; set; }
        /// <summary>
        /// This attribute name is matched exactly as IgnoreFileExtensions, since XML attribute
        /// names are case-sensitive.
        /// </summary>
        [XmlAttribute("IgnoreFileExtensions")]
        public string IgnoreFileExtensions { get; set; }
        [XmlAttribute("MussErfolgreichSein")]
        public string HasToBeSuccessfull { get; set; }
        
    }
}
