/*
 * Holds a blob key name and a field name; OptionenSql refers to it as Tree.
 */
namespace IxveNor.StandardXmlReader.Models
{
    public class Tree
    {
        public string Blobkey { get; set; }

        public string Feldname { get; set; }
    }
}
