/*
 * Pairs a field name with a uniqueness flag that is left out of the XML when it is false.
 */
using System.ComponentModel;

namespace IxveNor.StandardXmlReader.Models
{
    public class KeyLookup
    {
        public string Feldname { get; set; }

        [DefaultValue(false)]
        public bool IstEindeutig { get; set; }
    }
}
