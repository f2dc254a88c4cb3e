/*
 * Holds per-product settings: target path, condition, product name and flags for executable,
 * startable from UI, permanent, required, write protected and skippable, plus the inherited action
 * lists. CollectedFile and PackageSettings keep lists of these.
 */
using System.Collections.Generic;
using LiteDB;
using IxveNor.Setup.Models.Extensions;

namespace IxveNor.Setup.Models.Installation
{
    public class ProductSettings : InstallableProduct
    {
        [BsonField("ZielPfad")]
        public ComparablePath TargetPath { get; set; }

        [BsonField("Condition")]
        public string Condition { get; set; }

        [BsonField("Product")]
        public string Product { get; set; }

        [BsonField("IsExecutable")]
        public bool IsExecutable { get; set; }

        [BsonField("CanBeStartedFromUi")]
        public bool CanBeStartedFromUi { get; set; }

        [BsonField("Permanent")]
        public bool Permanent { get; set; }

        [BsonField("MustBeInstalled")]
        public bool MustBeInstalled { get; set; }

        [BsonField("WriteProtected")]
        public bool WriteProtected { get; set; }

        [BsonField("CanBeSkipped")]
        public bool CanBeSkipped { get; set; }

        /// <summary>
        /// BsonIgnore and without an initializer, so it is null after loading from LiteDB.
        /// </summary>
        [BsonIgnore]
        public List<string> IgnoreWhenInProduct { get; set; }

        [BsonField("DisplayNames")]
        public List<XML.KeyValuePair> DisplayNames { get; set; }
    }
}
