/*
 * A list that can keep its items sorted by an optional comparer and reports every change.
 * Insertions, removals, replacements and clears raise CollectionChanged, and property changes of
 * items that implement INotifyPropertyChanged are forwarded as PropertyChanged plus a Replace
 * event. After each such notification the embedded ListChangeTracker is asked to detect changes.
 * Change-tracking members of IChangeTrackerBase are passed straight to that tracker, which is
 * constructed with this list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using IxveNor.Erp.Core.ChangeTracking;

namespace IxveNor.Erp.Core {
    public class ObservableList<T> : IList, IList<T>, IChangeTrackerBase, IReadOnlyObservableList<T>,
        INotifyCollectionChanged, INotifyPropertyChanged, IReadOnlyList<T> {

        public ObservableList() {
            SyncRoot = new object();
            Items = new List<T>();
            ListChangeTrackerInternal = new ListChangeTracker<T>(this);
        }

        public ObservableList(IComparer<T> comparer) : this() {
            Comparer = comparer;
        }

        /// <summary>
        /// A null sequence leaves the list empty instead of throwing.
        /// </summary>
        public ObservableList(IEnumerable<T> items)
            : this() {
            if (items == null) {
                return;
            }
            AddRange(items);
        }

        private ListChangeTracker<T> ListChangeTrackerInternal { get; }

        private List<T> Items { get; }

        private IComparer<T> Comparer { get; }

        public IEnumerator<T> GetEnumerator() {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public void Add(T item) {
            // Routed through Insert so that subscription and events happen in one place.
            Insert(FindIndex(item), item);
        }

        /// <summary>
        /// Returns the index of the first item that compares greater than the new one, so equal
        /// items keep their insertion order. Example: with [1, 3, 3, 5], adding 3 gives index 3,
        /// just before 5. Without a comparer the item is appended.
        /// </summary>
        private int FindIndex(T item) {
            if (Comparer == null) {
                return Items.Count;
            }
            for (int i = 0; i < Items.Count; i++) {
                if (Comparer.Compare(Items[i], item) > 0) {
                    return i;
                }
            }
            return Items.Count;
        }

        /// <summary>
        /// Each item is inserted separately, so it raises its own Add event and tracker check.
        /// </summary>
        public void AddRange(IEnumerable<T> items) {
            foreach (T item in items) {
                Add(item);
            }
        }

        public int Add(object value) {
            // The cast throws InvalidCastException for a value that is not a T. The returned index
            // is where the item was placed, which may not be the end.
            var item = (T)value;
            int index = FindIndex(item);
            Insert(index, item);
            return index;
        }

        public bool Contains(object value) {
            return Items.Contains((T)value);
        }

        public void Clear() {
            // Unsubscribes every item before clearing so that removed items stop raising events
            // here. A single Reset event follows.
            Items.ForEach(RemovePropertyChanged);
            Items.Clear();
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int IndexOf(object value) {
            return Items.IndexOf((T)value);
        }

        public void Insert(int index, object value) {
            Insert(index, (T)value);
        }

        public void Remove(object value) {
            Remove((T)value);
        }

        public bool Contains(T item) {
            return Items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex) {
            Items.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item) {
            int index = Items.IndexOf(item);
            if (index < 0) {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void CopyTo(Array array, int index) {
            // Only a T[] target is accepted; any other array type throws InvalidCastException.
            Items.CopyTo((T[])array, index);
        }

        public int Count => Items.Count;

        public object SyncRoot { get; }

        public bool IsSynchronized => false;

        public bool IsReadOnly => false;

        public bool IsFixedSize => false;

        public int IndexOf(T item) {
            return Items.IndexOf(item);
        }

        /// <summary>
        /// Uses the given index as is. The comparer is applied only by Add and the indexer setter.
        /// </summary>
        public void Insert(int index, T item) {
            AddPropertyChanged(item);
            Items.Insert(index, item);
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public void RemoveAt(int index) {
            // An index at or past Count returns without an event. A negative index throws from
            // List.
            if (index >= Items.Count) {
                return;
            }
            var removedItem = Items[index];
            Items.RemoveAt(index);
            RemovePropertyChanged(removedItem);
            OnCollectionChanged(this,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, index));
        }

        object IList.this[int index] {
            get {
                return Items[index];
            }
            set {
                this[index] = (T)value;
            }
        }

        public void RemoveAll(Predicate<T> match) {
            if (match == null)
                throw new ArgumentNullException("match");

            // Walks backwards so removals do not shift items that have not been tested yet. Each
            // removal raises its own Remove event.
            for (int i = Count - 1; i >= 0; i--)
            {
                if (match(Items[i]))
                    RemoveAt(i);
            }
        }

        public T this[int index] {
            get {
                return Items[index];
            }
            set {
                var oldValue = Items[index];
                // Without a comparer, or when the new item compares equal to the old one, the
                // value is replaced in place with one Replace event. Otherwise it is removed and
                // re-added at its sorted position, raising Remove and then Add.
                if (Comparer == null || Comparer.Compare(oldValue, value) == 0) {
                    RemovePropertyChanged(oldValue);
                    AddPropertyChanged(value);
                    Items[index] = value;
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldValue, index));
                } else {
                    RemoveAt(index);
                    Add(value);
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void AddPropertyChanged(T item) {
            // Items that do not implement INotifyPropertyChanged are stored without a
            // subscription.
            if (!(item is INotifyPropertyChanged)) {
                return;
            }
            (item as INotifyPropertyChanged).PropertyChanged += ItemOnPropertyChanged;
        }

        private void RemovePropertyChanged(T item) {
            if (!(item is INotifyPropertyChanged)) {
                return;
            }
            (item as INotifyPropertyChanged).PropertyChanged -= ItemOnPropertyChanged;
        }

        /// <summary>
        /// Re-raises the change with the item itself as sender, then signals a Replace with the
        /// item as both new and old value and no index.
        /// </summary>
        private void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            PropertyChanged?.Invoke(sender, new PropertyChangedEventArgs(propertyChangedEventArgs.PropertyName));
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender));
            ListChangeTrackerInternal.DetectChanges();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs) {
            // Handlers run before the tracker checks for changes.
            CollectionChanged?.Invoke(sender, eventArgs);
            ListChangeTrackerInternal.DetectChanges();
        }

        /// <summary>
        /// Subscriptions go directly to the tracker, so Changed is raised by it, not by this list.
        /// </summary>
        event Action IChangeTrackerBase.Changed {
            add {
                ListChangeTrackerInternal.Changed += value;
            }

            remove {
                ListChangeTrackerInternal.Changed -= value;
            }
        }

        bool IChangeTrackerBase.HasChanges =>
            ListChangeTrackerInternal.HasChanges;

        IEnumerable<ChangeTrackerChange> IChangeTrackerBase.GetChanges(bool isRecursive) {
            return ListChangeTrackerInternal.GetChanges(isRecursive);
        }

        public ChangeTrackerState GetCurrentState() {
            return ListChangeTrackerInternal.GetCurrentState();
        }

        public void SetState(ChangeTrackerState newState) {
            ListChangeTrackerInternal.SetState(newState);
        }

        void IChangeTrackerBase.ApplyChanges() {
            ListChangeTrackerInternal.ApplyChanges();
        }

        void IChangeTrackerBase.RevertChanges() {
            ListChangeTrackerInternal.RevertChanges();
        }

        IEnumerable<TU> IChangeTrackerBase.GetItemsOfType<TU>(bool isRecursive) {
            return ListChangeTrackerInternal.GetItemsOfType<TU>(isRecursive);
        }
    }
}
