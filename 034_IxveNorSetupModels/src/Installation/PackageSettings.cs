/*
 * Collects a package's configuration: product settings files, type, registry keys, prerequisites,
 * variables, type switches, INI files, shortcuts and version strings, persisted by LiteDB, while
 * Localization and Variant stay in memory. Version and InternVersion turn the stored strings into
 * System.Version through ToVersion, and GetVisibleInProductsList reads Configuration with a
 * fallback.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Models.Installation
{
    public class PackageSettings
    {
        [BsonField("Dateien")]
        public List<ProductSettings> Files { get; set; } = new List<ProductSettings>();

        [BsonField("Einstellungen")]
        public PackageConfiguration Configuration { get; set; }

        [BsonField("Typ")]
        public string Type { get; set; }

        [BsonField("SuiteKeyName")]
        public string RegistryKeyName { get; set; }

        [BsonField("RegistryKeys")]
        public List<RegistryValue> RegistryKeys { get; set; }

        [BsonField("Art")]
        public string Art { get; set; }

        /// <summary>
        /// Computed on each read from InternVersionString and marked BsonIgnore, so it is never
        /// stored itself.
        /// </summary>
        [BsonIgnore]
        public System.Version InternVersion => InternVersionString.ToVersion();

        [BsonField("PreRequisits")]
        public List<ExecutableFile> PreRequisits { get; set; }

        [BsonIgnore]
        public string Localization { get; set; }

        [BsonField("Variablen")]
        public List<IxveNor.Setup.Models.XML.Variable> Variables { get; set; }

        [BsonIgnore]
        public string Variant { get; set; }

        [BsonField("Typwechsel")]
        public List<Switch> TypeSwitch { get; set; }

        [BsonField("VersionString")]
        public string VersionString { get; set; }

        [BsonField("InterneVersionString")]
        public string InternVersionString { get; set; }

        /// <summary>
        /// Falls back to defaultVersion when VersionString is null or ToVersion returns null; for
        /// example, with no VersionString, Version(new Version(1, 0)) returns 1.0.
        /// </summary>
        public System.Version Version(System.Version defaultVersion)
        {
            return this.VersionString?.ToVersion() ?? defaultVersion;
        }

        [BsonField("IniFiles")]
        public List<IniFileDefinition> IniFiles { get; set; }

        [BsonField("ShortCuts")]
        public List<ShortCut> ShortCuts { get; set; }

        /// <summary>
        /// Returns the string "false" when Configuration is null or its VisibleInProductsList is
        /// null or empty, otherwise that value unchanged, so callers never get null.
        /// </summary>
        public string GetVisibleInProductsList()
        {
            if(String.IsNullOrEmpty(this.Configuration?.VisibleInProductsList))
            {
                return "false";
            }
            return this.Configuration?.VisibleInProductsList;
        }
    }
}
