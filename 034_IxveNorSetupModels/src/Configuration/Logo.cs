/*
 * Logo settings stored in LiteDB, each property under a same-named document field, with size as
 * integers and margin as text.
 */
using LiteDB;

namespace IxveNor.Setup.Models.Configuration
{
    public class Logo
    {
        [BsonField("FileName")]
        public ComparablePath FileName { get; set; }

        [BsonField("Height")]
        public int Height { get; set; }

        [BsonField("Width")]
        public int Width { get; set; }

        [BsonField("Margin")]
        public string Margin { get; set; }
    }
}
