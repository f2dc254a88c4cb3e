/*
 * Deletion status of an entity: none, marked for deletion, or deleted.
 */
namespace IxveNor.Erp.Core.BaseEntities
{
	public enum EntityDeletionState
	{
		None,
		MarkAsDelete,
		Deleted
	}
}
