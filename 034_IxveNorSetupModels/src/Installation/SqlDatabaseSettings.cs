/*
 * Carries a product's SQL instance name, default user name and passwords, system language settings
 * and an already-installed flag, each mapped by LiteDB to its BsonField name.
 */
using LiteDB;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>
    /// Used to import/export the sql database settings.
    /// </summary>
    public class SqlDatabaseSettings
    {
        /// <summary>
        /// Stored under a field name different from the property name, so document queries must use
        /// the attribute value.
        /// </summary>
        [BsonField("ProduktName")]
        public string Name { get; set; }

        [BsonField("GeaendertesSqlPasswortVomNutzer")]
        public string NewUserPassword { get; set; }

        [BsonField("StandardInstanzname")]
        public string StandardInstance { get; set; }

        [BsonField("StandardBenutzername")]
        public string StandardUserName { get; set; }

        [BsonField("StandardPasswort")]
        public string StandardPassword { get; set; }

        [BsonField("Systemsprache")]
        public string Systemlanguage { get; set; }

        [BsonField("SystemspracheFuerInstallationGeandert")]
        public bool SystemlanguageWasChangedForInstallation { get; set; }

        [BsonField("IstBereitsInstalliert")]
        public bool IsAlreadyInstalled { get; set; }
    }
}
