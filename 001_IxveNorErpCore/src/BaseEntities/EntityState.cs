/*
 * Lifecycle state of an entity, from new through deleted.
 */
namespace IxveNor.Erp.Core.BaseEntities
{
	public enum EntityState
	{
		New,
		Unchanged,
		Changed,
		Delete,
		Deleted
	}
}
