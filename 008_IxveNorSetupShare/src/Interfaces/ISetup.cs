using System;
using Newtonsoft.Json;
using LiteDB;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Identity shared by installer and builder setups: name, version and main registry key.
    /// </summary>
    public interface ISetup
    {
        XmlSprachversion Sprachversion { get; set; }

        /// <summary>
        /// Name des Setups
        /// </summary>
        string SetupName { get; set; }
        bool BuildnummerAnzeige { get; set; }

        [JsonIgnore]
        [BsonIgnore]
        Version Version { get; }

        /// <summary>
        /// Versionsnummer (Major.Minor.Build.Revision)
        /// </summary>
        string Versionsnummer { get; set; }

        /// <summary>
        /// Schlüssel-Name in der Registry für das Hauptprogramm
        /// </summary>
        string RegistryKeyName { get; set; }
    }
}
