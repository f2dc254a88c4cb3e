/*
 * Groups named values under a definition name and API name. Each entry appears as a Feldwert
 * element directly inside, without a wrapper, and FeldwertIstFlags is written only when true.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    [DebuggerDisplay("{Feldwertname,nq}")]
    public class StandardInfoFeldwerte
    {
        public string Feldwertname { get; set; }

        public string ApiFeldwertname { get; set; }

        [DefaultValue(false)]
        public bool FeldwertIstFlags { get; set; }

        [XmlElement("Feldwert")]
        public StandardInfoFeldwert[] Feldwerte { get; set; }
    }
}
