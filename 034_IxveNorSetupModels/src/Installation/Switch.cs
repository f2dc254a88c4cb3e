using LiteDB;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>
    /// A product type change: packages installed as From are now the type To.
    /// </summary>
    public class Switch
    {
        [BsonField("Von")]
        public string From { get; set; }

        [BsonField("Auf")]
        public string To { get; set; }
    }
}
