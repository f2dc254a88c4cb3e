using System;
using System.Collections.Generic;
using System.Linq;

namespace IxveNor.Erp.Core.ChangeTracking
{
    /// <summary>
    /// Liste de la classe qui track les changements
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ListChangeTracker<T> : IChangeTrackerBase
    {
        /// <summary>
        /// Raising Changed on every assignment, even when the value stays the same, lets listeners
        /// re-read state after each DetectChanges or ApplyChanges.
        /// </summary>
        private bool _hasChanges;
        private const string ChangeTrackerStateId = "List";

        /// <summary>
        /// Initializes a new instance of the <see cref="ListChangeTracker{T}"/> class.
        /// </summary>
        /// <param name="originalList">The original list.</param>
        public ListChangeTracker(IList<T> originalList)
        {
            // OriginalList is the caller's live list, kept by reference. AppliedList is the last
            // applied snapshot and starts empty, so a non-empty list reports changes until
            // ApplyChanges runs.
            AppliedList = new List<T>();
            OriginalList = originalList;
        }

        /// <summary>
        /// Gets or sets the original list.
        /// </summary>
        /// <value>
        /// The original list.
        /// </value>
        private IList<T> OriginalList { get; set; }
        /// <summary>
        /// Gets or sets the applied list.
        /// </summary>
        /// <value>
        /// The applied list.
        /// </value>
        private List<T> AppliedList { get; set; }

        /// <summary>
        /// Occurs when [changed].
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// Gets a value indicating whether this instance has changes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has changes; otherwise, <c>false</c>.
        /// </value>
        public bool HasChanges
        {
            get { return _hasChanges; }
            private set
            {
                _hasChanges = value;
                // Fires even when the new value equals the old one.
                Changed?.Invoke();
            }
        }

        /// <summary>
        /// Vérification si il y a un changement dans la liste
        /// </summary>
        public void DetectChanges()
        {
            RefreshHasChanges();
        }

        /// <summary>
        /// Applique les changements
        /// </summary>
        public void ApplyChanges()
        {
            // The snapshot is refilled item by item rather than pointing at the live list, so
            // later edits to the live list never reach it.
            AppliedList.Clear();
            AppliedList.AddRange(OriginalList);

            foreach (T item in AppliedList)
            {
                (item as IChangeTrackerBase)?.ApplyChanges();
            }

            // Nested items are applied before the flag drops. This assignment raises Changed.
            HasChanges = false;
        }

        /// <summary>
        /// Annule les changements
        /// </summary>
        public void RevertChanges()
        {
            // The live list is refilled in place so that every holder of the caller's reference
            // sees the restored contents. HasChanges is left as it is until DetectChanges
            // recomputes it.
            OriginalList.Clear();

            foreach (T item in AppliedList)
            {
                OriginalList.Add(item);
            }

            // Nested reverts run after the list is restored, so items that were removed and then
            // come back are reverted too.
            foreach (T item in OriginalList)
            {
                (item as IChangeTrackerBase)?.RevertChanges();
            }
        }

        /// <summary>
        /// Gets the property ChangeTrackerItems of a specific type.
        /// </summary>
        /// <typeparam name="TItem">The type of the item.</typeparam>
        /// <param name="isRecursive">if set to <c>true</c> [is recursive].</param>
        /// <returns></returns>
        public IEnumerable<TItem> GetItemsOfType<TItem>(bool isRecursive) where TItem : class
        {
            List<TItem> items = new List<TItem>();

            foreach (T item in OriginalList)
            {
                // An item that matches TItem and is also a tracker contributes itself first, then
                // its own matches when recursive.
                if (item is TItem)
                {
                    items.Add(item as TItem);
                }

                if (isRecursive && item is IChangeTrackerBase)
                {
                    items.AddRange((item as IChangeTrackerBase).GetItemsOfType<TItem>(true));
                }
            }

            return items;
        }

        /// <summary>
        /// Gets the change tracker changes.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ChangeTrackerChange> GetChanges(bool isRecursive)
        {
            List<ChangeTrackerChange> changes = new List<ChangeTrackerChange>();

            // Added means in the live list but not in the snapshot. Removed means the reverse. A
            // pure reorder, such as snapshot [a, b] and live [b, a], yields neither entry,
            // although HasCollectionChanged reports it.
            changes.AddRange(GetListAddedItems());
            changes.AddRange(GetListRemovedItems());

            if (isRecursive)
            {
                foreach (T item in OriginalList)
                {
                    if (item is IChangeTrackerBase)
                    {
                        changes.AddRange((item as IChangeTrackerBase).GetChanges(true));
                    }
                }
            }

            return changes;
        }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <returns></returns>
        public ChangeTrackerState GetCurrentState()
        {
            var trackerState = new ChangeTrackerState();

            // Both lists are copied so later edits to this tracker cannot alter the saved state.
            trackerState.AddPropertyItemState(ChangeTrackerStateId, false,
                new List<T>(AppliedList), new List<T>(OriginalList));

            foreach (T item in OriginalList)
            {
                IChangeTrackerBase trackedItem = item as IChangeTrackerBase;
                if (trackedItem != null)
                {
                    trackerState.AddTrackedChangeTrackerState(trackedItem);
                }
            }

            return trackerState;
        }

        /// <summary>
        /// Sets the state.
        /// </summary>
        /// <param name="newState">The state.</param>
        public void SetState(ChangeTrackerState newState)
        {
            // Without a "List" entry, the lists stay untouched, but nested states are still
            // restored.
            if (newState.PropertyStateItems.TryGetValue(ChangeTrackerStateId, out var stateItem))
            {
                AppliedList.Clear();
                // The casts require the stored values to be sequences of T, as written by
                // GetCurrentState.
                AppliedList.AddRange((IEnumerable<T>) stateItem.AppliedValue);

                OriginalList.Clear();
                foreach (var setItem in (IEnumerable<T>) stateItem.CurrentValue)
                {
                    OriginalList.Add(setItem);
                }
            }

            foreach (var trackedState in newState.TrackedChangeTrackerStates)
            {
                trackedState.Key.SetState(trackedState.Value);
            }
        }

        /// <summary>
        /// Gets the added items.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ChangeTrackerChange> GetListAddedItems()
        {
            return OriginalList
                .Where(x => AppliedList.Contains(x) == false)
                .Select(x => CreateChangeTrackerChange(x, ListChangeTrackerChange.ListChangeTypes.Added));
        }

        /// <summary>
        /// Gets the removed items.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ChangeTrackerChange> GetListRemovedItems()
        {
            return AppliedList
                .Where(x => OriginalList.Contains(x) == false)
                .Select(x => CreateChangeTrackerChange(x, ListChangeTrackerChange.ListChangeTypes.Removed));
        }

        /// <summary>
        /// Determines whether [has change] [the specified item].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        ///   <c>true</c> if [has change] [the specified item]; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasChange(T item)
        {
            // An item that is not a tracker never counts as changed on its own.
            return (item as IChangeTrackerBase)?.HasChanges ?? false;
        }

        /// <summary>
        /// Creates a change tracker change.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="changeType">Type of the change.</param>
        /// <returns></returns>
        private ChangeTrackerChange CreateChangeTrackerChange(T item, ListChangeTrackerChange.ListChangeTypes changeType)
        {
            // List is a copy of the live list. Name is the item's index in the live list, so a
            // removed item gets "-1" from IndexOf.
            return new ListChangeTrackerChange
            {
                List = OriginalList.Cast<object>().ToList(),
                Value = item,
                Name = OriginalList.IndexOf(item).ToString(),
                ListChangeType = changeType
            };
        }

        /// <summary>
        /// Determines whether [has collection changed].
        /// </summary>
        /// <returns>
        /// <c>true</c> if [has collection changed]; otherwise, <c>false</c>.
        /// </returns>
        private bool HasCollectionChanged()
        {
            if (AppliedList == null)
            {
                return false;
            }

            // The comparison is positional: with a count of 3 against 2, or any slot whose items
            // differ by Equals, the list counts as changed. So does any slot whose item reports
            // its own changes.
            if (AppliedList.Count != OriginalList.Count)
            {
                return true;
            }

            for (int i = 0; i < AppliedList.Count; i++)
            {
                if (Equals(AppliedList[i], OriginalList[i]) == false)
                {
                    return true;
                }

                if (HasChange(OriginalList[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refreshes the has changes.
        /// </summary>
        private void RefreshHasChanges()
        {
            HasChanges = HasCollectionChanged();
        }
    }
}
