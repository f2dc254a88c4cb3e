namespace IxveNor.Erp.Core
{
	/// <summary>
	/// A <see cref="IConnectionParameter" /> with a <see cref="IMandantConnectionParameter.DatenDatabaseName" />
	/// </summary>
	public interface IDatenConnectionParameter : IConnectionParameter
    {
		/// <summary>
		/// the Databasename this Datenverbindung will be using
		/// </summary>
		string DatenDatabaseName { get; }
	}
}
