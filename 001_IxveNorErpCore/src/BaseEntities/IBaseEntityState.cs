/*
 * Entity state that can be marked for deletion and reset, together with error notification.
 */
using System.ComponentModel;

namespace IxveNor.Erp.Core.BaseEntities
{
	public interface IBaseEntityState : INotifyDataErrorInfo
	{
		EntityState EntityState { get; }

		void SetEntityStateDelete();

		void ResetEntityDeletionState();
	}
}
