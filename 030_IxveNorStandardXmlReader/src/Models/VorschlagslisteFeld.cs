/*
 * Pairs a field name with an integer index.
 */
namespace IxveNor.StandardXmlReader.Models
{
    public class VorschlagslisteFeld
    {
        public string Name { get; set; }

        public int Index { get; set; }
    }
}
