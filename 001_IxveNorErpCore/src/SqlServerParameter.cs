/*
 * Shared SQL Server connection settings: server, login mode, credentials, program name, pooling,
 * and three command timeouts in seconds. The timeouts start at 30 for read, 5 for write and 30 for
 * execute, and can only be changed through SetTimeouts. Pooling is on by default.
 */
namespace IxveNor.Erp.Core {
    public class SqlServerParameter : ISqlServerParameter {

        public const int DefaultReadTimeoutInSeconds = 30;
        public const int DefaultWriteTimeoutInSeconds = 5;
        public const int DefaultExecuteTimeoutInSeconds = 30;

        public string ServerName { get; set; }
        public bool IsSqlServerWindowsLogin { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ProgramName { get; set; }
        public bool UseConnectionPool { get; set; } = true;
        public int CommandReadTimeoutInSeconds { get; private set; }
        public int CommandWriteTimeoutInSeconds { get; private set; }
        public int CommandExecuteTimeoutInSeconds { get; private set; }

        public SqlServerParameter() {
            CommandReadTimeoutInSeconds = DefaultReadTimeoutInSeconds;
            CommandWriteTimeoutInSeconds = DefaultWriteTimeoutInSeconds;
            CommandExecuteTimeoutInSeconds = DefaultExecuteTimeoutInSeconds;
        }

        /// <summary>
        /// A negative argument leaves that timeout unchanged, while zero is accepted. Example:
        /// SetTimeouts(60, -1, 0) gives read 60, write still 5 and execute 0.
        /// </summary>
        public void SetTimeouts(int readInSeconds, int writeInSeconds, int executeInSeconds) {
            if (readInSeconds >= 0) {
                CommandReadTimeoutInSeconds = readInSeconds;
            }

            if (writeInSeconds >= 0) {
                CommandWriteTimeoutInSeconds = writeInSeconds;
            }

            if (executeInSeconds >= 0) {
                CommandExecuteTimeoutInSeconds = executeInSeconds;
            }
        }
    }
}
