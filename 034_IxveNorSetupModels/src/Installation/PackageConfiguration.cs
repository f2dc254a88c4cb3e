using System.Collections.Generic;
using LiteDB;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>
    /// The setup settings of one package: how it is shown in the product list, what it needs and
    /// brings along, and the setup actions inherited from InstallableProduct.
    /// </summary>
    public class PackageConfiguration : InstallableProduct
    {
        [BsonField("Icon")]
        public ComparablePath Icon { get; set; }

        [BsonField("Anzeigenamen")]
        public List<XML.KeyValuePair> DisplayNames { get; set; } = new List<XML.KeyValuePair>();

        [BsonField("Beschreibungen")]
        public List<XML.KeyValuePair> Descriptions { get; set; } = new List<XML.KeyValuePair>();

        [BsonField("Requires")]
        public List<string> Requires { get; set; } = new List<string>();

        [BsonField("Features")]
        public List<string> Features { get; set; } = new List<string>();

        /// <summary>
        /// A condition (or "true"/"false") that says whether the package is listed.
        /// </summary>
        [BsonField("WirdInProduktauflistungAngezeigt")]
        public string VisibleInProductsList { get; set; }

        [BsonField("ComServerFaehig")]
        public bool ComServerCapable { get; set; }

        [BsonField("Position")]
        public string Position { get; set; }

        [BsonField("OffeneProzessePruefen")]
        public bool CheckOpenProcesses { get; set; }

        [BsonField("EigeneProduktInstanz")]
        public IndependentProduct IndependentProduct { get; set; }
    }
}
