using System.Collections.Generic;
using LiteDB;
using IxveNor.Setup.Models.Installation;

namespace IxveNor.Setup.Models.Configuration
{
    /// <summary>
    /// The whole configuration of a built setup as stored in its setup database: language
    /// version, branding, packages, extern products and the options the wizard offers.
    /// </summary>
    public class InstallerSetup : SetupBase
    {
        [BsonField("Variante")]
        public string VariantName { get; set; }

        [BsonField("Sprachversion")]
        public LanguageSettings LanguageSettings { get; set; }

        [BsonField("Farben")]
        public Colors Colors { get; set; }

        [BsonField("Logo")]
        public Logo Logo { get; set; }

        [BsonField("BuildnummerAnzeige")]
        public bool ShowBuildNumber { get; set; }

        [BsonField("Installationsordner")]
        public ComparablePath InstallationPath { get; set; }

        [BsonField("DatenbankEinstellungen")]
        public SqlDatabaseSettings DatabaseSettings { get; set; }

        [BsonField("Packages")]
        public List<PackageSettings> Packages { get; set; } = new List<PackageSettings>();

        [BsonField("ExternePackages")]
        public List<ExternProduct> ExternProducts { get; set; } = new List<ExternProduct>();

        /// <summary>
        /// The files of all packages with the product settings that place them.
        /// </summary>
        [BsonField("Dateiinformationen")]
        public List<CollectedFile> FileInformations { get; set; } = new List<CollectedFile>();

        [BsonField("OffeneProzessePruefen")]
        public bool CheckOpenProcesses { get; set; }

        [BsonField("IstEinzelInstallation")]
        public bool IsSingleInstanceInstallation { get; set; }

        [BsonField("EinzelInstallationsName")]
        public string SingleInstanceName { get; set; }

        [BsonField("ServerEinplatzWaehlbar")]
        public bool WorkplaceInstallationIsPossible { get; set; }

        /// <summary>
        /// The lowest standard XML version (an integer as text) a server installation must have.
        /// </summary>
        [BsonField("MindestVersionStandardXml")]
        public string MinimumStandardXmlVersion { get; set; }

        [BsonField("MindestVersionText")]
        public string MinimumVersionAsText { get; set; }
    }
}
