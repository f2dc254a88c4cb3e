using LiteDB;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>
    /// One ini entry a package writes: Value under Section and Key in the file Name in Directory.
    /// </summary>
    public class IniFileDefinition
    {
        [BsonField("Directory")]
        public string Directory { get; set; }

        [BsonField("Name")]
        public string Name { get; set; }

        [BsonField("Section")]
        public string Section { get; set; }

        [BsonField("Key")]
        public string Key { get; set; }

        [BsonField("Value")]
        public string Value { get; set; }

        [BsonField("Overwrite")]
        public bool Overwrite { get; set; }

        [BsonField("Condition")]
        public string Condition { get; set; }
    }
}
