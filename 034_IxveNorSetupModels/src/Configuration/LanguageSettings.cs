using LiteDB;

namespace IxveNor.Setup.Models.Configuration
{
    /// <summary>
    /// The language version (Funktionsland) a setup was built for.
    /// </summary>
    public class LanguageSettings
    {
        [BsonField("Kuerzel")]
        public string Kuerzel { get; set; }

        /// <summary>
        /// The language version an installation of this one may be turned into.
        /// </summary>
        [BsonField("UmwandelbarIn")]
        public string ConvertableTo { get; set; }

        [BsonField("AlternativerFirmenname")]
        public string AlternativeCompanyName { get; set; }

        [BsonField("KontaktLeiste")]
        public Sidebar.Sidebar Sidebar { get; set; }
    }
}
