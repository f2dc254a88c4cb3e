/*
 * Describes one setup variable read from attributes. These cover its name, value, display name,
 * condition and format, flags for changeability, builder parameter and directory, and lookup
 * details: key, root, searched value, result type, function, runtime, version, 64-bit and trim.
 * Every attribute is an unparsed string that is null when absent, so nothing here checks that a
 * flag such as Is64bit holds a usable value.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using IxveNor.Setup.Models.Enums.XmlVariables;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlVariable
    {

        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("AenderbarInSetup")]
        public string CanBeChangedAtRuntime { get; set; }
        [XmlAttribute("Anzeigename")]
        public string DisplayName { get; set; }
        [XmlAttribute("Bedingung")]
        public string Condition { get; set; }
        [XmlAttribute("Format")]
        public string Format { get; set; }
        [XmlAttribute("IstBuilderParameter")]
        public string IsBuilderParameter { get; set; }
        [XmlAttribute("IstVerzeichnis")]
        public string IsDirectory { get; set; }
        [XmlAttribute("Standardpfad")]
        public string DefaultPath { get; set; }
        [XmlAttribute("Wert")]
        public string Value { get; set; }

        /// <summary>
        /// The attribute name contains ü, and the XML must spell it exactly that way to bind.
        /// </summary>
        [XmlAttribute("Schlüssel")]
        public string Key { get; set; }

   

        [XmlAttribute("ErgebnisTyp")]
        public string ResultType { get; set; }
    
        [XmlAttribute("GesuchterWert")]
        public string SearchedValue { get; set; }


        [XmlAttribute("Root")]
        public string Root { get; set; }
   

        [XmlAttribute("Funktion")]
        public string Function { get; set; }

        [XmlAttribute("Runtime")]
        public string Runtime { get; set; }

        [XmlAttribute("Version")]
        public string Version { get; set; }

        [XmlAttribute("Is64bit")]
        public string Is64bit { get; set; }

        [XmlAttribute("Trim")]
        public string Trim { get; set; }

        /// <summary>
        /// Not serialized. The initializer runs for every instance, including those XmlSerializer
        /// creates, so callers can add error messages without a null check.
        /// </summary>
        [XmlIgnore]
        public List<string> ConfigurationError { get; set; } = new List<string>();

      
    }
}
