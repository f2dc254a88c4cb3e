/*
 * Holds one description line as the element's text content, not as a child element.
 */
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public class StandardInfoBeschreibungZeile
    {
        [XmlText]
        public string Text { get; set; }
    }
}
