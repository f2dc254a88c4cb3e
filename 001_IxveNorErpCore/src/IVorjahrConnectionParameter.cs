namespace IxveNor.Erp.Core
{
	/// <summary>
	/// A <see cref="IMandantConnectionParameter"/> what connects to a the Year Database of a specific Year, the <see cref="JahrDatabaseName"/>
	/// </summary>
	/// <seealso cref="IDatenConnectionParameter"/>
	/// <seealso cref="IJahrConnectionParameter"/>
	public interface IVorjahrConnectionParameter : IMandantConnectionParameter
	{
		/// <summary>
		/// the Databasename of the Jahr database this connection will be using, for last years figures
		/// </summary>
		string JahrDatabaseName { get; }
	}
}
