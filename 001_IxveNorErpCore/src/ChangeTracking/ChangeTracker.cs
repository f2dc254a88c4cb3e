/*
 * ChangeTracker keeps one ChangeTrackerItem per entity property name, plus a list of child
 * trackers registered directly. It folds all their HasChanges flags into its own flag and raises
 * Changed whenever that flag is recomputed. Property writes are fed in through DetectChange, which
 * creates the item on first sight with a cached default value, updates it and raises
 * PropertyChanged when the value moved. ApplyChanges and RevertChanges visit items first and then
 * child trackers, so nested trackers follow their parent. GetCurrentState and SetState snapshot
 * and restore the whole tree, and StopNotifications and StartNotifications buffer PropertyChanged
 * calls between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.Erp.Core.ChangeTracking
{
    public class ChangeTracker : IChangeTracker
    {
        private bool _hasChanges;

        /// <summary>
        /// Items are keyed by property name, so two properties with the same name share one slot.
        /// </summary>
        internal ChangeTrackerItemList TrackedItems { get; } = new ChangeTrackerItemList();
        /// <summary>
        /// Child trackers added by RegisterChangeTracker; each one's Changed event is wired to
        /// OnChanged.
        /// </summary>
        private List<IChangeTrackerBase> TrackedChangeTracker { get; } = new List<IChangeTrackerBase>();
        public bool IsNotificationEnabled { get; private set; } = true;
        /// <summary>
        /// Properties whose PropertyChanged was held back while notifications were stopped; repeats
        /// are kept, so a flush can raise the same property more than once.
        /// </summary>
        private List<IBaseEntityProperty> CachedNotification { get; } = new List<IBaseEntityProperty>();

        public ChangeTracker()
        {
            this.DefaultValues = new Dictionary<Type, object>();
        }

        public event Action Changed;
        public event Action<IChangeTracker, IBaseEntityProperty> PropertyChanged;
        public event Action<IChangeTracker, IBaseEntityProperty> DetectChanging;

        /// <summary>
        /// The setter raises Changed on every assignment, even when the value stays the same, so
        /// listeners recompute on each item event.
        /// </summary>
        public bool HasChanges
        {
            get => this._hasChanges;
            private set
            {
                this._hasChanges = value;
                this.Changed?.Invoke();
            }
        }

        /// <summary>
        /// Filled lazily by GetDefaultValue, including null results for reference types.
        /// </summary>
        private Dictionary<Type, object> DefaultValues { get; }

        /// <summary>
        /// Set only by ApplyChanges; neither RevertChanges nor SetState resets it.
        /// </summary>
        public bool IsApplied { get; private set; }

        /// <summary>
        /// Ignored properties are matched by exact attribute type, so a subclass of
        /// IgnoreChangeTrackingAttribute does not count; they still raise or buffer PropertyChanged
        /// but return null and get no item.
        /// </summary>
        public ChangeTrackerItem DetectChange(IBaseEntityProperty property)
        {
            if (property.Attributes.Any(x => x.GetType() == typeof(IgnoreChangeTrackingAttribute)))
            {
                this.InvokePropertyChanged(property);
                return null;
            }
            // Raised before the item is looked up or updated, so handlers see the property before
            // its tracked state moves.
            this.DetectChanging?.Invoke(this, property);

            var trackedItem = this.TrackedItems.Get(property);
            if (trackedItem == null)
            {
                // First sight: the baseline is the type's default, e.g. 0 for int and null for
                // int? or string, and the item's flag changes are wired to OnChanged.
                trackedItem = this.TrackedItems.Add(property, this.GetDefaultValue(property.Type));
                trackedItem.Changed += this.OnChanged;
            }
            // Update reports true only when the value differs from the one it saw last, so
            // repeating the same value raises no PropertyChanged.
            if (trackedItem.Update())
            {
                this.InvokePropertyChanged(property);
            }
            return trackedItem;
        }

        /// <summary>
        /// Raises PropertyChanged right away while notifications are on, otherwise queues the
        /// property for a later flush.
        /// </summary>
        private void InvokePropertyChanged(IBaseEntityProperty property)
        {
            if (this.IsNotificationEnabled)
            {
                this.PropertyChanged?.Invoke(this, property);
                return;
            }
            this.CachedNotification.Add(property);
        }

        private void OnChanged()
        {
            // The flag is rebuilt across all items and children rather than taken from the sender.
            // For example, one item returning to its baseline leaves HasChanges true while another
            // item still differs.
            this.HasChanges = this.TrackedItems.Any(item => item.HasChanges) || this.TrackedChangeTracker.Any(changeTracker => changeTracker.HasChanges);
        }

        /// <summary>
        /// Throws ArgumentNullException when the name is already tracked. Otherwise it detects and
        /// then applies at once, so the value present at registration becomes the baseline and the
        /// item starts unchanged. Ignored properties return null and nothing is applied.
        /// </summary>
        public void RegisterTrackableProperty(IBaseEntityProperty property)
        {
            if (this.TrackedItems.Get(property) != null)
            {
                throw new ArgumentNullException($"{property.Name} is already registered");
            }
            this.DetectChange(property)?.ApplyChanges();
        }

        /// <summary>
        /// A null or untracked property is a no-op; removal does not recompute HasChanges, which
        /// only updates at the next item or child event.
        /// </summary>
        public void UnregisterTrackableProperty(IBaseEntityProperty property)
        {
            if (property != null)
            {
                var trackableItem = this.TrackedItems.Remove(property);
                if (trackableItem != null)
                {
                    trackableItem.Changed -= this.OnChanged;
                }
            }
        }

        /// <summary>
        /// No duplicate check is made. The child's flag is ORed in, which raises Changed, before
        /// the subscription is added, so a child added twice is subscribed twice.
        /// </summary>
        public void RegisterChangeTracker(IChangeTrackerBase changeTracker)
        {
            this.TrackedChangeTracker.Add(changeTracker);
            this.HasChanges |= changeTracker.HasChanges;
            changeTracker.Changed += this.OnChanged;
        }

        /// <summary>
        /// Records name, applied flag, applied value and current value for every item.
        /// Tracker-valued items and registered children get nested snapshots; one tracker reached
        /// both ways makes the dictionary Add throw ArgumentException.
        /// </summary>
        public ChangeTrackerState GetCurrentState()
        {
            var state = new ChangeTrackerState();
            foreach (var tracked in this.TrackedItems)
            {
                state.AddPropertyItemState(tracked.Name, tracked.IsApplied, tracked.AppliedValue, tracked.CurrentValue);
                if (tracked.CurrentValue is IChangeTrackerBase trackerBase)
                {
                    state.AddTrackedChangeTrackerState(trackerBase);
                }
            }
            foreach (var tracked in this.TrackedChangeTracker)
            {
                state.AddTrackedChangeTrackerState(tracked);
            }
            return state;
        }

        /// <summary>
        /// Items found by name in the snapshot get their values back, and OnChanged recomputes
        /// their flag. Items missing from the snapshot are reset to their default and then dropped
        /// from the list. Snapshot entries with no matching item are not re-created. Nested
        /// snapshots are pushed to their trackers, and children absent from the snapshot are
        /// dropped.
        /// </summary>
        public void SetState(ChangeTrackerState newState)
        {
            foreach (var trackedItem in this.TrackedItems)
            {
                if (newState.PropertyStateItems.TryGetValue(trackedItem.Name, out var state))
                {
                    trackedItem.AppliedValue = state.AppliedValue;
                    trackedItem.CurrentValue = state.CurrentValue;
                    trackedItem.IsApplied = state.IsApplied;
                    trackedItem.OnChanged();
                }
                else
                {
                    trackedItem.AppliedValue = null;
                    trackedItem.CurrentValue = trackedItem.DefaultValue;
                    trackedItem.IsApplied = false;
                }
            }
            this.TrackedItems.RemoveAll(trackedItem => !newState.PropertyStateItems.ContainsKey(trackedItem.Name));
            foreach (var trackedChangeTracker in newState.TrackedChangeTrackerStates)
            {
                trackedChangeTracker.Key.SetState(trackedChangeTracker.Value);
            }
            this.TrackedChangeTracker.RemoveAll(trackedChangeTracker => !newState.TrackedChangeTrackerStates.ContainsKey(trackedChangeTracker));


        }

        /// <summary>
        /// Each item copies its current value into its applied value; IsApplied is set only after
        /// every item and child has been applied.
        /// </summary>
        public void ApplyChanges()
        {
            foreach (var trackedItem in this.TrackedItems)
            {
                trackedItem.ApplyChanges();
            }
            foreach (var changeTracker in this.TrackedChangeTracker)
            {
                changeTracker.ApplyChanges();
            }
            this.IsApplied = true;
        }

        /// <summary>
        /// Each item goes back to its applied value, or to its default if it was never applied;
        /// IsApplied is left as it was.
        /// </summary>
        public void RevertChanges()
        {
            foreach (var trackedItem in this.TrackedItems)
            {
                trackedItem.RevertChanges();
            }
            foreach (var changeTracker in this.TrackedChangeTracker)
            {
                changeTracker.RevertChanges();
            }
        }

        /// <summary>
        /// Non-recursive calls list only items whose own value differs from baseline, reporting the
        /// current property value. Recursive calls also add changes from tracker-valued items and
        /// from registered children.
        /// </summary>
        public IEnumerable<ChangeTrackerChange> GetChanges(bool isRecursive)
        {
            var changes = new List<ChangeTrackerChange>();
            foreach (var item in this.TrackedItems)
            {
                if (item.HasChanges)
                {
                    if (item.HasValueChanged())
                    {
                        changes.Add(new PropertyChangeTrackerChange { Name = item.Name, Entity = item.Property.Entity, Value = item.Property.Value });
                    }
                    if (isRecursive && item.HasSubValueChanged())
                    {
                        changes.AddRange(item.GetSubValueChanges(true));
                    }
                }
            }
            if (isRecursive)
            {
                foreach (var changeTracker in this.TrackedChangeTracker)
                {
                    changes.AddRange(changeTracker.GetChanges(true));
                }


            }

            return changes;
        }

        /// <summary>
        /// A value that is both T and a tracker is added and also searched, so nested matches
        /// follow their container in the result.
        /// </summary>
        public IEnumerable<T> GetItemsOfType<T>(bool isRecursive)
            where T : class
        {
            var items = new List<T>();

            foreach (var trackedItem in this.TrackedItems)
            {
                if (trackedItem.CurrentValue is T itemToAdd)
                {
                    items.Add(itemToAdd);
                }
                if (isRecursive && trackedItem.CurrentValue is IChangeTrackerBase)
                {
                    items.AddRange((trackedItem.CurrentValue as IChangeTrackerBase).GetItemsOfType<T>(true));
                }
            }
            if (isRecursive)
            {
                foreach (var trackedChangeTracker in this.TrackedChangeTracker)
                {
                    items.AddRange(trackedChangeTracker.GetItemsOfType<T>(isRecursive));
                }
            }

            return items;
        }

        /// <summary>
        /// Recursion enters only item values that are concrete ChangeTracker instances and skips
        /// registered children, unlike GetItemsOfType.
        /// </summary>
        public IEnumerable<IBaseEntityProperty> GetTrackedProperties(bool isRecursive)
        {
            var props = new List<IBaseEntityProperty>();
            foreach (var trackedItem in this.TrackedItems)
            {
                props.Add(trackedItem.Property);
                if (isRecursive && trackedItem.CurrentValue is ChangeTracker changeTracker)
                {
                    props.AddRange(changeTracker.GetTrackedProperties(true));
                }
            }
            return props;
        }

        /// <summary>
        /// Lazy query: it reads item state at enumeration time, not at the call.
        /// </summary>
        public IEnumerable<IBaseEntityProperty> GetAppliedProperties()
        {
            return this.TrackedItems.Where(x => x.IsApplied).Select(x => x.Property);
        }

        public IEnumerable<IBaseEntityProperty> GetChangedProperties()
        {
            return this.TrackedItems.Where(x => x.HasChanges).Select(x => x.Property);
        }

        /// <summary>
        /// Non-nullable value types get a fresh default instance, e.g. int gives 0, bool gives
        /// false and DateTime gives DateTime.MinValue. Reference types and Nullable&lt;T&gt; give
        /// null. Each result is cached per type.
        /// </summary>
        private object GetDefaultValue(Type type)
        {
            if (this.DefaultValues.TryGetValue(type, out var value))
            {
                return value;
            }
            if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
            {
                value = Activator.CreateInstance(type);
            }
            this.DefaultValues.Add(type, value);
            return value;
        }

        /// <summary>
        /// Returns the applied value only for a known name that has been applied. The cast throws
        /// InvalidCastException on a type mismatch, and NullReferenceException when T is a
        /// non-nullable value type and the applied value is null.
        /// </summary>
        public T GetOldOrDefaultValue<T>(string propertyName, T defaultValue)
        {
            var item = this.TrackedItems.GetByName(propertyName);
            if (item != null)
            {
                if (!item.IsApplied)
                {
                    return defaultValue;
                }
                return (T)item.AppliedValue;
            }
            return defaultValue;
        }

        public bool IsPropertyChanged(string propertyName)
        {
            var item = this.TrackedItems.GetByName(propertyName);
            return item != null && item.HasChanges;
        }

        /// <summary>
        /// The buffer is cleared only on the switch from enabled to disabled, so a second call
        /// while stopped keeps what is queued.
        /// </summary>
        public void StopNotifications()
        {
            if (this.IsNotificationEnabled)
            {
                this.IsNotificationEnabled = false;
                this.CachedNotification.Clear();
            }
        }

        /// <summary>
        /// Notifications are re-enabled before the flush so InvokePropertyChanged raises instead of
        /// queueing again; without the flush flag the queue is discarded.
        /// </summary>
        public void StartNotifications(bool flushCachedNotification = false)
        {
            if (!this.IsNotificationEnabled)
            {
                this.IsNotificationEnabled = true;
                if (flushCachedNotification)
                {
                    this.CachedNotification.ForEach(this.InvokePropertyChanged);
                }
                this.CachedNotification.Clear();
            }
        }

    }
}
