using IxveNor.Erp.Core.ChangeTracking;

namespace IxveNor.Erp.Core.BaseEntities
{
	/// <summary>
	/// Table Entities have a <see cref="TableId"/> which can either be a replica of the TABELLENART_ID stored in the database,
	/// or a logical Id which is mapped into the same category, e.g StandardTabellenIdRef
	/// </summary>
	public interface ITableEntity
	{
		/// <summary>
		/// the TABELLENART_ID of this entities or a logical id mapped into the same category, e.g StandardTabellenIdRef
		/// </summary>
		int TableId { get; }

		/// <summary>
		/// TableEntityDataTransferObject asks this tracker per property name whether a value
		/// changed and, if so, for its old value.
		/// </summary>
		IChangeTracker ChangeTracker { get; }
	}
}
