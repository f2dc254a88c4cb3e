/*
 * Connection settings for a Mandant database. They start from the server, login, credentials,
 * program name and pooling values of a Daten parameter, copied once in the constructor.
 * MandantDatabaseName stays null until it is set directly or through UpdateMandantDatabase, and
 * DatabaseName always reports it.
 */
namespace IxveNor.Erp.Core {
    public class MandantConnectionParameter : SqlServerParameter, IMandantConnectionParameter, IMandantConnectionParameterWriter {
        public MandantConnectionParameter(IDatenConnectionParameter datenConnectionParameter) {
            DatenConnectionParameter = datenConnectionParameter;
            ServerName = datenConnectionParameter.ServerName;
            IsSqlServerWindowsLogin = datenConnectionParameter.IsSqlServerWindowsLogin;
            UserName = datenConnectionParameter.UserName;
            Password = datenConnectionParameter.Password;
            ProgramName = datenConnectionParameter.ProgramName;
            UseConnectionPool = datenConnectionParameter.UseConnectionPool;
        }

        private IDatenConnectionParameter DatenConnectionParameter { get; }

        /// <summary>
        /// Read through the stored reference on each access, unlike the values copied in the
        /// constructor.
        /// </summary>
        public string DatenDatabaseName => DatenConnectionParameter.DatenDatabaseName;

        public string DatabaseName => MandantDatabaseName;
        public string MandantDatabaseName { get; set; }

        public void UpdateMandantDatabase(string mandantDatabaseName) {
            MandantDatabaseName = mandantDatabaseName;
        }
    }
}
