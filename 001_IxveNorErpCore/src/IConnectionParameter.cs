namespace IxveNor.Erp.Core
{
	/// <summary>
	/// An abstraction for a normal SQL Connection
	/// Contains a Database Name, a Servername + other infomrations.
	/// </summary>
	public interface IConnectionParameter : ISqlServerParameter
	{
		/// <summary>
		/// the Databasename this connection will be using
		/// </summary>
		/// <seealso cref="System.Data.IDbConnection.Database"/>
		string DatabaseName { get; }
	}
}
