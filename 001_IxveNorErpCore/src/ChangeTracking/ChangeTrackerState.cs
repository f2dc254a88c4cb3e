/*
 * Snapshot built by ChangeTracker.GetCurrentState and read by SetState. Per-property values are
 * keyed by name, and nested snapshots are keyed by the child tracker instance. Nested snapshots
 * are taken at the moment they are added, and values are kept as references as given.
 */
using System.Collections.Generic;

namespace IxveNor.Erp.Core.ChangeTracking
{
    public class ChangeTrackerState
    {
        internal IDictionary<string, StateItem> PropertyStateItems { get; } = new Dictionary<string, StateItem>();

        /// <summary>
        /// Keys use the trackers' own Equals and GetHashCode, so SetState can find the live child
        /// by instance.
        /// </summary>
        internal IDictionary<IChangeTrackerBase, ChangeTrackerState> TrackedChangeTrackerStates { get; } = new Dictionary<IChangeTrackerBase, ChangeTrackerState>();


        internal class StateItem
        {
            public StateItem(bool isApplied, object appliedValue, object currentValue)
            {
                this.IsApplied = isApplied;
                this.AppliedValue = appliedValue;
                this.CurrentValue = currentValue;
            }

            public bool IsApplied { get; }

            public object AppliedValue { get; }

            public object CurrentValue { get; }
        }

        /// <summary>
        /// A name added twice makes the dictionary throw ArgumentException.
        /// </summary>
        internal void AddPropertyItemState(string propertName, bool isApplied, object appliedValue, object currentValue)
        {
            this.PropertyStateItems.Add(propertName, new StateItem(isApplied, appliedValue, currentValue));
        }

        internal void AddTrackedChangeTrackerState(IChangeTrackerBase trackedChangeTracker)
        {
            this.TrackedChangeTrackerStates.Add(trackedChangeTracker, trackedChangeTracker.GetCurrentState());
        }
    }


}
