/*
 * Maps one primary field to the matching foreign field of a foreign key.
 */
namespace IxveNor.StandardXmlReader.Models
{
    public class Feldpaar
    {
        public string Primaerfeld { get; set; }

        public string Fremdfeld { get; set; }
    }
}
