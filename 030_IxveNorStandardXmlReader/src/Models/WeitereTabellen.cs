/*
 * Names a table together with two key strings, TechnischerSchluessel and FachlicherSchluessel.
 */
namespace IxveNor.StandardXmlReader.Models
{
    public class WeitereTabellen
    {
        public string TabellenName { get; set; }

        public string TechnischerSchluessel { get; set; }

        public string FachlicherSchluessel { get; set; }
    }
}
