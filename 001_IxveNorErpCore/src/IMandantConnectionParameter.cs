namespace IxveNor.Erp.Core
{
	/// <summary>
	/// A <see cref="IDatenConnectionParameter"/> with a <see cref="MandantDatabaseName"/>
	/// </summary>
	/// <seealso cref="IJahrConnectionParameter"/>
	public interface IMandantConnectionParameter : IDatenConnectionParameter
	{
		/// <summary>
		/// the Databasename of the Mandant database this connection will be using
		/// </summary>
		string MandantDatabaseName { get; }
	}
}
