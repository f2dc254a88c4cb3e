using System.Data;

namespace IxveNor.Erp.Core
{
	/// <summary>
	/// Anything that has connection parameters
	/// </summary>
	public interface ISqlServerParameter
    {
		/// <summary>
		/// the Time in seconds to wait for the command to execute. The default is 30 seconds.<para />
		/// this value is used for requests emited by the client program to the SQL Server
		/// specific DatabaseServer
		/// </summary>
		/// <returns>the SqlCommand Timeout Time</returns>
		int CommandExecuteTimeoutInSeconds { get; }

		/// <summary>
		/// the Time in seconds to wait for the command to execute. The default is 30 seconds.<para />
		/// this value is used for requests emited by the client program to the SQL Server
		/// Database that contains important information about a specific company, e.g. Lagerbewegung_Schweiz
		/// </summary>
		/// <returns>the SqlCommand Timeout Time</returns>
		int CommandReadTimeoutInSeconds { get; }

		/// <summary>
		/// the Time in seconds to wait for the command to execute. The default is 30 seconds.<para />
		/// this value is used for requests emited by the client program to the SQL Server
		/// Database that contains important information about a specific company, e.g. Lagerbewegung_Schweiz
		/// </summary>
		/// <returns>the SqlCommand Timeout Time</returns>
		int CommandWriteTimeoutInSeconds { get; }

		/// <summary>
		/// True == use Integrated SQL Server Security, Username und Password are not needed
		/// </summary>
		bool IsSqlServerWindowsLogin { get; }

		/// <summary>
		/// the Whole Passwort what will be used with a <see cref="ServerName"/> and a <see cref="DatabaseName"/>
		/// </summary>
		string Password { get; }

		/// <summary>
		/// the Name of the Program to packed into the SqlConnection to distinct wich program requested what    
		/// </summary>
		string ProgramName { get; }

		/// <summary>
		/// the SQL Server Servername used to determine wich Endpoint should connect
		/// </summary>
		/// <seealso cref="IDbConnection.DataSource"/>
		/// <seealso cref="System.Data.SqlClient.SqlConnectionStringBuilder.DataSource"/>
		string ServerName { get; }

		/// <summary>
		/// Unlike the timeouts above, no default is stated; each implementation decides.
		/// </summary>
		bool UseConnectionPool { get; }

		/// <summary>
		/// the Whole Username what will be used with a <see cref="ServerName"/> and a <see cref="DatabaseName"/>
		/// </summary>
		string UserName { get; }
	}
}
