/*
 * Describes one shortcut read from attributes. It gives the target file, arguments, working
 * directory, icon path, label, description, desktop and start-menu flags, and a condition. Every
 * value stays a string and is null when its attribute is absent.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlShortcut
    {
        [XmlAttribute("Arbeitsverzeichnis")]
        public string WorkingDirectory { get; set; }
        [XmlAttribute("Beschreibung")]
        public string Description { get; set; }
        [XmlAttribute("Bezeichnung")]
        public string Name { get; set; }
        [XmlAttribute("Desktop")]
        public string OnDesktop { get; set; }
        [XmlAttribute("Startmenu")]
        public string OnStartmenu { get; set; }
        [XmlAttribute("Zieldatei")]
        public string TargetFile { get; set; }
        [XmlAttribute("Symbolpfad")]
        public string IconPath { get; set; }
        [XmlAttribute("Parameter")]
        public string Arguments { get; set; }
        [XmlAttribute("Bedingung")]
        public string Condition { get; set; }
    }
}
