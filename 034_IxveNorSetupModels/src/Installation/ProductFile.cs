/*
 * Describes one file entry of a product: source and target paths, condition, UI and install flags,
 * ignored extensions, a list of files to skip when already in a package and a file name regex, on
 * top of the inherited action lists. Most properties are stored by LiteDB.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LiteDB;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Functions;

namespace IxveNor.Setup.Models.Installation
{
    public class ProductFile : InstallableProduct
    {
        [BsonField("QuellPfad")]
        public ComparablePath SourcePath { get; set; }

        [BsonField("ZielPfad")]
        public ComparablePath TargetPath { get; set; }

        [BsonField("Bedingung")]
        public string Condition { get; set; }

        [BsonField("Name")]
        public string Name { get; set; }

        [BsonField("IstAusUiStartbar")]
        public bool CanBeStartedFromUi { get; set; }

        [BsonField("Permanent")]
        public bool Permanent { get; set; }

        [BsonField("MussInstalliertWerden")]
        public bool MustBeInstalled { get; set; }

        [BsonField("Schreibschutz")]
        public bool WriteProtected { get; set; }

        [BsonField("XmlZielPfad")]
        public ComparablePath ConfiguratedTargetPath { get; set; }

        /// <summary>
        /// May be null, since unlike the inherited lists it has no initializer.
        /// </summary>
        [BsonField("IgnoriereExtensions")]
        public List<string> IgnoreFileExtensions { get; set; }

        [BsonField("ErhalteUnterverzeichnisse")]
        public bool KeepSubdirectories { get; set; }

        [BsonField("IgnoriereDateiWennBereitsIn")]
        public List<string> IgnoreWhenFileAlreadyInPackage { get; set; }

        [BsonField("DateinamenRegex")]
        public Regex FileNameRegex { get; set; }

        /// <summary>
        /// Product, Variant and Localization are BsonIgnore, so they are lost on a save and reload
        /// and must be set again after loading.
        /// </summary>
        [BsonIgnore]
        public string Product { get; set; }

        [BsonIgnore]
        public string Variant { get; set; }

        [BsonIgnore]
        public string Localization { get; set; }
        
        [BsonField("DisplayNames")]
        public List<XML.KeyValuePair> DisplayNames { get; set; }
    }
}
