using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    /// <summary>
    /// Preset SQL database settings; the attribute names are the stored names of
    /// SqlDatabaseSettings.
    /// </summary>
    public class XmlDatabase
    {
        [XmlAttribute("ProduktName")] public string Name { get; set; }

        [XmlAttribute("StandardInstanzname")] public string StandardInstance { get; set; }

        [XmlAttribute("StandardBenutzername")] public string StandardUserName { get; set; }

        [XmlAttribute("StandardPasswort")] public string StandardPassword { get; set; }
    }
}
