/*
 * Pairs a field name with a range value, both kept as strings.
 */
namespace IxveNor.StandardXmlReader.Models
{
    public class FeldRangePaar
    {
        public string Feldname { get; set; }
        public string Range { get; set; }
    }
}
