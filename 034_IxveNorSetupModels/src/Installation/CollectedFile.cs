/*
 * Links a collected file's hash to the product settings that use it; LiteDB persists the hash and
 * the list but skips the source path.
 */
using System.Collections.Generic;
using LiteDB;
using IxveNor.Setup.Models.Installation;

namespace IxveNor.Setup.Models.Installation
{
    public class CollectedFile
    {
        [BsonIgnore]
        public ComparablePath SourcePath { get; set; }

        [BsonField("Hash")]
        public string Hash { get; set; }


        [BsonField("ProductSettings")]
        public List<ProductSettings> ProductSettings { get; set; } =
            new List<ProductSettings>();
    }
}
