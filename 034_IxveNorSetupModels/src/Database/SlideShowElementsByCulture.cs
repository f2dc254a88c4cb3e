using System.Collections.Generic;
using LiteDB;
using IxveNor.Setup.Models.Installation;

namespace IxveNor.Setup.Models.Database
{
    /// <summary>
    /// The images shown during the installation, one document per culture.
    /// </summary>
    public class SlideShowElementsByCulture
    {
        [BsonId]
        public string CultureIdentifier { get; set; }

        public List<SlideShowElement> Bilder { get; set; } = new List<SlideShowElement>();
    }
}
