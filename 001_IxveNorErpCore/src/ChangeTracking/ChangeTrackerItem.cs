/*
 * Tracks one property against a baseline: the applied value once ApplyChanges ran, otherwise the
 * default given at construction. When the property's value is itself a change tracker, Update
 * re-wires a subscription so nested changes also raise this item's flag. OnChanged rebuilds
 * HasChanges from the item's own value and its nested tracker, and each assignment raises Changed
 * for the owning tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.Erp.Core.ChangeTracking
{
    [System.Diagnostics.DebuggerDisplay("{Name} | Changed: {HasChanges} | Applied: {IsApplied}")]
    public class ChangeTrackerItem
    {
        private bool _hasChanges;

        public ChangeTrackerItem(IBaseEntityProperty property, object defaultValue)
        {
            this.Name = property.Name;
            this.Property = property;
            this.DefaultValue = defaultValue;
        }

        public event Action Changed;

        /// <summary>
        /// The public setter raises Changed on every assignment, even when the value is unchanged.
        /// </summary>
        public bool HasChanges
        {
            get => this._hasChanges;
            set
            {
                this._hasChanges = value;
                this.Changed?.Invoke();
            }
        }

        public IBaseEntityProperty Property { get; }
        public string Name { get; }
        public bool IsApplied { get; internal set; }
        public bool HasValue => this.Property.Value != null;
        public bool IsReadOnly => this.Property.IsReadOnly;

        /// <summary>
        /// Reads and writes go straight to the underlying property; the item keeps no separate
        /// copy.
        /// </summary>
        public object CurrentValue
        {
            get => this.Property.Value;
            internal set => this.Property.Value = value;
        }

        internal object DefaultValue { get; }

        public object AppliedValue { get; internal set; }

        /// <summary>
        /// The value seen at the previous Update, starting as null; it is used to detect movement
        /// and to detach the old nested tracker.
        /// </summary>
        private object LastValue { get; set; }

        /// <summary>
        /// Example: a first Update on a property whose value is null returns false, because
        /// LastValue is also null, so no event is raised and the flag is not recomputed.
        /// </summary>
        public bool Update()
        {
            if (Equals(this.LastValue, this.CurrentValue))
            {
                return false;
            }
            if (this.LastValue is IChangeTrackerBase tracking)
            {
                tracking.Changed -= this.OnChanged;
            }
            if (this.CurrentValue is IChangeTrackerBase trackingNew)
            {
                trackingNew.Changed += this.OnChanged;
            }
            this.LastValue = this.CurrentValue;
            this.OnChanged();
            return true;
        }

        internal void OnChanged()
        {
            this.HasChanges = this.HasValueChanged() || this.HasSubValueChanged();
        }

        /// <summary>
        /// Read-only properties never count as changed. Example: an int that was never applied has
        /// default 0, so value 5 is changed; after ApplyChanges at 5 it is not.
        /// </summary>
        public bool HasValueChanged()
        {
            if (this.IsReadOnly)
            {
                return false;
            }
            return !PropertyEquals(this.Property.Type, this.CurrentValue, this.IsApplied ? this.AppliedValue : this.DefaultValue);
        }

        public bool HasSubValueChanged()
        {
            return (this.CurrentValue as IChangeTrackerBase)?.HasChanges == true;
        }

        public IEnumerable<ChangeTrackerChange> GetSubValueChanges(bool isRecursive)
        {
            return (this.CurrentValue as IChangeTrackerBase)?.GetChanges(true) ?? Enumerable.Empty<ChangeTrackerChange>();
        }

        /// <summary>
        /// Read-only items keep no applied value, but a nested tracker is still applied and the
        /// flag is still recomputed.
        /// </summary>
        public void ApplyChanges()
        {
            if (!IsReadOnly)
            {
                this.AppliedValue = this.CurrentValue;
                this.IsApplied = true;
            }
            (this.CurrentValue as IChangeTrackerBase)?.ApplyChanges();
            this.OnChanged();
        }

        /// <summary>
        /// Does not recompute HasChanges itself; the flag follows the next Update or nested tracker
        /// event.
        /// </summary>
        public void RevertChanges()
        {
            if (!this.IsReadOnly)
            {
                this.CurrentValue = this.IsApplied ? this.AppliedValue : this.DefaultValue;
            }
            (this.CurrentValue as IChangeTrackerBase)?.RevertChanges();
        }

        /// <summary>
        /// Example: null and "" are equal for string properties, and two separate byte arrays with
        /// the same contents are equal.
        /// </summary>
        private static bool PropertyEquals(Type type, object valueA, object valueB)
        {
            // Use without StringComparison, because StringComparison compares by culture
            if (type == typeof(string))
            {
                return Equals(valueA ?? string.Empty, valueB ?? string.Empty);
            }
            if (valueA is byte[] bytesA && valueB is byte[] bytesB)
            {
                return bytesA.SequenceEqual(bytesB);
            }
            return Equals(valueA, valueB);
        }
    }
}
