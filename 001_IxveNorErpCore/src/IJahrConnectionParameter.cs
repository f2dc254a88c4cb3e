namespace IxveNor.Erp.Core
{
	/// <summary>
	/// A <see cref="IMandantConnectionParameter"/> what connects to a the Year Database of a specific Year, the <see cref="JahrDatabaseName"/>
	/// </summary>
	/// <seealso cref="IDatenConnectionParameter"/>
	/// <seealso cref="IVorjahrConnectionParameter"/>
	public interface IJahrConnectionParameter : IMandantConnectionParameter
	{
		/// <summary>
		/// the Databasename of the Jahr Database this connection will be using, for this year figures
		/// </summary>
		string JahrDatabaseName { get; }
	}
}
