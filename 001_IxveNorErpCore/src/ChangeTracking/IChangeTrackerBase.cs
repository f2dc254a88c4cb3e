using System.Collections.Generic;

namespace IxveNor.Erp.Core.ChangeTracking
{
	public interface IChangeTrackerBase
	{
		/// <summary>
		/// Subscribe to this action to get notified about every <see cref="ChangeTrackerChange"/> made.
		/// </summary>
		event System.Action Changed;

		/// <summary>
		/// Indicates wheter any <see cref="ChangeTrackerChange"/>s have been fired since the last
		/// point when <see cref="ApplyChanges"/> was called.
		/// </summary>
		bool HasChanges { get; }

		/// <summary>
		/// Emits the collection of <see cref="ChangeTrackerChange"/>s that have been made since the last point
		/// this method was called.
		/// </summary>
		void ApplyChanges();

		/// <summary>
		/// Reverts all changes since the last point when <see cref="ApplyChanges"/> was called.
		/// </summary>
		void RevertChanges();

		IEnumerable<T> GetItemsOfType<T>(bool isRecursive) where T : class;

		IEnumerable<ChangeTrackerChange> GetChanges(bool isRecursive);

		/// <summary>
		/// Returns a ChangeTrackerState of the same type that SetState accepts.
		/// </summary>
		ChangeTrackerState GetCurrentState();

		void SetState(ChangeTrackerState newState);
	}
}
