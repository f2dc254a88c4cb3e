/*
 * Holds one named value with its API name, its value text and its label.
 */
namespace IxveNor.StandardXmlReader.Models
{
    public class StandardInfoFeldwert
    {
        public string Wertname { get; set; }

        public string ApiWertname { get; set; }

        public string Wert { get; set; }

        public string Bezeichnung { get; set; }
    }
}
