/*
 * Holds the settings for a SQL Server connection in properties that only the constructors can set,
 * so an instance does not change after it is built. Impersonated derives a second instance that
 * swaps only the credentials, and the interface lets other code supply a ready instance.
 */
namespace IxveNor.SqlServer.ConnectionParameter
{
    /// <summary>
    /// Represents a parameter for SQL server communication.
    /// </summary>
    public class SqlServerConnectionParameter
    {
        /// <summary>
        /// These initializers apply to both constructors; the full constructor then assigns its own
        /// defaults, which match them.
        /// </summary>
        public bool Pooling { get; private set; } = true;

        public bool Encrypt { get; private set; } = true;

        public bool TrustServerCertificate { get; private set; } = false;

        /// <summary>
        /// Leaves ServerAddress, UserName, Password and ApplicationName null, and
        /// IntegratedSecurity and MultipleActiveResultSets false.
        /// </summary>
        public SqlServerConnectionParameter()
        { }

        public SqlServerConnectionParameter(
            string serverAddress,
            string userName = null,
            string password = null,
            bool integratedSecurity = false,
            string applicationName = null,
            bool pooling = true,
            bool encrypt = true,
            bool trustServerCertificate = false,
            bool multipleActiveResultSets = false
        )
        {
            ServerAddress = serverAddress;
            UserName = userName;
            Password = password;
            IntegratedSecurity = integratedSecurity;
            ApplicationName = applicationName;
            Pooling = pooling;
            Encrypt = encrypt;
            TrustServerCertificate = trustServerCertificate;
            MultipleActiveResultSets = multipleActiveResultSets;
        }

        /// <summary>
        /// Builds a new instance from every current setting except the three credential values,
        /// which come from the arguments; this instance is left unchanged.
        /// </summary>
        public SqlServerConnectionParameter Impersonated(
            string userName,
            string password,
            bool integratedSecurity
        )
        {
            return new SqlServerConnectionParameter(
                ServerAddress,
                userName,
                password,
                integratedSecurity,
                ApplicationName,
                Pooling,
                Encrypt,
                TrustServerCertificate,
                MultipleActiveResultSets
            );
        }

        public string ServerAddress { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public bool IntegratedSecurity { get; private set; }
        public string ApplicationName { get; private set; }
        public bool MultipleActiveResultSets { get; private set; }
    }

    public interface ISqlServerConnectionParameterProvider
    {
        SqlServerConnectionParameter CreateSqlServerConnectionParameter();
    }
}
