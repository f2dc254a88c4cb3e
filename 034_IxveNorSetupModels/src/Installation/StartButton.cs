/*
 * Holds the executable path and URL a start button uses, both persisted by LiteDB.
 */
using LiteDB;
using IxveNor.Setup.Models.Extensions;

namespace IxveNor.Setup.Models.Installation
{
    public class StartButton
    {
        [BsonField("ExePfad")]
        public ComparablePath ExePath { get; set; }

        [BsonField("Url")]
        public string Url { get; set; }
    }
}
