/*
 * One stored image set, keyed by culture.
 */
using System.Collections.Generic;
using LiteDB;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class InstallationsverlaufsDefinition
    {
        /// <summary>
        /// The LiteDB document id, so there is one definition per culture.
        /// </summary>
        [BsonId]
        public string CultureIdentifier { get; set; }

        /// <summary>
        /// Starts as an empty list, so Count can be read on a new instance.
        /// </summary>
        public List<InstallationsverlaufBild> Bilder { get; set; } =
            new List<InstallationsverlaufBild>();
    }
}
