/*
 * A name-keyed dictionary of ChangeTrackerItem used by ChangeTracker, where every lookup goes by
 * property name and never by property instance. The order of enumeration is the dictionary's value
 * order, which is not defined.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.Erp.Core.ChangeTracking
{
    public class ChangeTrackerItemList : IEnumerable<ChangeTrackerItem>
    {
        private Dictionary<string, ChangeTrackerItem> Items { get; } = new Dictionary<string, ChangeTrackerItem>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a name already present; ChangeTracker calls
        /// Get first.
        /// </summary>
        public ChangeTrackerItem Add(IBaseEntityProperty property, object defaultValue)
        {
            var trackerItem = new ChangeTrackerItem(property, defaultValue);
            this.Items.Add(property.Name, trackerItem);
            return trackerItem;
        }

        /// <summary>
        /// Returns the removed item, or null when the name was not present.
        /// </summary>
        public ChangeTrackerItem Remove(IBaseEntityProperty property)
        {
            var item = this.Get(property);
            if (item != null)
            {
                this.Items.Remove(property.Name);
            }
            return item;
        }

        public void RemoveAll(Predicate<ChangeTrackerItem> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException(nameof(match));
            }
            // Keys are copied with ToList first so removing entries does not break the dictionary
            // enumerator.
            foreach (var propertyName in this.Items.Keys.ToList())
            {
                if (match(this.Items[propertyName]))
                {
                    this.Items.Remove(propertyName);
                }
            }
        }

        public ChangeTrackerItem Get(IBaseEntityProperty property)
        {
            return this.GetByName(property.Name);
        }

        /// <summary>
        /// A null name makes the dictionary throw ArgumentNullException.
        /// </summary>
        public ChangeTrackerItem GetByName(string name)
        {
            this.Items.TryGetValue(name, out ChangeTrackerItem item);
            return item;
        }
        public IEnumerator<ChangeTrackerItem> GetEnumerator()
        {
            return this.Items.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

    }
}
