/*
 * Pairs a field name with a value; Filter is a list of these.
 */
namespace IxveNor.StandardXmlReader.Models
{
    public class FeldWertPaar
    {
        public string Feldname { get; set; }
        public string Wert { get; set; }
    }
}
