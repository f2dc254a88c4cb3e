using System;
using LiteDB;
using IxveNor.Setup.Models.Extensions;

namespace IxveNor.Setup.Models.Configuration
{
    /// <summary>
    /// What every setup configuration has: its registry key name and its version.
    /// </summary>
    public class SetupBase
    {
        [BsonField("RegistryKeyName")]
        public string RegistryKeyName { get; set; }

        [BsonField("Versionsnummer")]
        public string VersionString { get; set; }

        /// <summary>
        /// Read from VersionString; 0.0.0.0 when it is missing or no version.
        /// </summary>
        [BsonIgnore]
        public Version Version => VersionString.ToVersion() ?? new Version(0, 0, 0, 0);
    }
}
