namespace IxveNor.Erp.Core
{
	/// <summary>
	/// Writer Interface for an IJahrConnectionParameter
	/// </summary>
	public interface IJahrConnectionParameterWriter
    {
		/// <summary>
		/// Replaces the Jahr database name with the given one.
		/// </summary>
		void UpdateJahrDatabase(string jahrDatabaseName);
	}
}
