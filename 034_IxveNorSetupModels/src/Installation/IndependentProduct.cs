/*
 * Records a suite's name, target path, install condition, installed version and whether it can be
 * uninstalled, each persisted by LiteDB under its BsonField name.
 */
using LiteDB;
using IxveNor.Setup.Models.Extensions;

namespace IxveNor.Setup.Models.Installation
{
    public class IndependentProduct
    {
        [BsonField("Installationspfad")]
        public ComparablePath TargetPath { get; set; }

        [BsonField("SuiteName")]
        public string Name { get; set; }

        [BsonField("Deinstallierbar")]
        public bool CanBeUninstalled { get; set; }

        [BsonField("InstalliertWenn")]
        public string Condition { get; set; }

        [BsonField("InstallierteVersion")]
        public string InstalledVersion { get; set; }
    }
}
