/*
 * Connection settings for a Jahr database, also serving as the Vorjahr parameter, built from a
 * Daten and a Mandant parameter. Server, login, credentials, program name and pooling flag are
 * copied once from the Daten parameter in the constructor, so later changes there are not seen.
 * The timeouts keep SqlServerParameter's defaults. DatabaseName reports JahrDatabaseName, which
 * stays null until it is set directly or through UpdateJahrDatabase.
 */
namespace IxveNor.Erp.Core {
    public class JahrConnectionParameter : SqlServerParameter, IJahrConnectionParameter, IJahrConnectionParameterWriter,
        IVorjahrConnectionParameter, IVorjahrConnectionParameterWriter {
        public JahrConnectionParameter(IDatenConnectionParameter datenConnectionParameter,
            IMandantConnectionParameter mandantConnectionParameter) {
            DatenConnectionParameter = datenConnectionParameter;
            MandantConnectionParameter = mandantConnectionParameter;
            ServerName = datenConnectionParameter.ServerName;
            IsSqlServerWindowsLogin = datenConnectionParameter.IsSqlServerWindowsLogin;
            UserName = datenConnectionParameter.UserName;
            Password = datenConnectionParameter.Password;
            ProgramName = datenConnectionParameter.ProgramName;
            UseConnectionPool = datenConnectionParameter.UseConnectionPool;
        }

        private IDatenConnectionParameter DatenConnectionParameter { get; }
        private IMandantConnectionParameter MandantConnectionParameter { get; }

        /// <summary>
        /// The Daten and Mandant names are read live through the stored references on every access.
        /// </summary>
        public string DatenDatabaseName => DatenConnectionParameter.DatenDatabaseName;

        public string MandantDatabaseName => MandantConnectionParameter.MandantDatabaseName;

        public string DatabaseName => JahrDatabaseName;
        public string JahrDatabaseName { get; set; }

        public void UpdateJahrDatabase(string jahrDatabaseName) {
            JahrDatabaseName = jahrDatabaseName;
        }
    }
}
