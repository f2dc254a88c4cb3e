/*
 * Maps the Main colour string to the LiteDB document field named Main.
 */
using LiteDB;

namespace IxveNor.Setup.Models.Configuration
{
    public class Colors
    {
        [BsonField("Main")]
        public string Main { get; set; }
    }
}
