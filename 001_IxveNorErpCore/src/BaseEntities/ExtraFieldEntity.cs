using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxveNor.Erp.Core.BaseEntities
{
    /// <summary>
    /// this is the base class with extra field logic
    /// </summary>
    public abstract class ExtraFieldEntity : TableEntity, ICustomTypeDescriptor
    {
        /// <summary>
        /// Auflistung der Extrafelder des Modells
        /// </summary>
        protected ObservableList<ExtraField> ExtraFieldObservableList { get; } = new ObservableList<ExtraField>();

        /// <summary>
        /// gibt an, ob zu diesem model Extrafelder hinzugefügt wurden.
        /// </summary>
        public bool HasExtraFields => GetHasExtraFields();

        /// <summary>
        /// gibt an, ob die Tabelle Extrafelder hat
        /// </summary>
        public bool HasTableExtraFields => ExtraFieldObservableList.Any();

        private PropertyDescriptorCollection ExtraFieldPropertyCollection { get; }

        protected ExtraFieldEntity()
        {
            // Built from an array and so not read-only, which lets AddExtraField append
            // descriptors later.
            ExtraFieldPropertyCollection = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            // The handler treats the sender as the changed ExtraField. It raises the entity's own
            // change under the field name, not "Value".
            ExtraFieldObservableList.PropertyChanged += (sender, args) =>
            {
                OnPropertyChanged(((ExtraField)sender).Name);
            };
        }

        /// <summary>
        /// adds a new extra field to this entity
        /// </summary>
        /// <param name="extraField">the extra field</param>
        public void AddExtraField(ExtraField extraField)
        {
            // Nothing prevents duplicates. Adding a field with an existing name gives two list
            // entries and two descriptors.
            ExtraFieldObservableList.Add(extraField);
            ExtraFieldPropertyCollection.Add(new ExtraFieldPropertyDescriptor(extraField));
        }

        protected override IEnumerable<IBaseEntityProperty> GetProperties()
        {
            // New wrappers are created on every call. Union compares by reference, so it never
            // merges them with the table properties, while values stay shared through the
            // ExtraField.
            var listFields = ExtraFieldObservableList.Select(extraField => new ExtraFieldEntityProperty(this, extraField));

            return base.GetProperties().Union(listFields);
        }

        /// <summary>
        /// Subclasses can widen this. MemoParentExtraFieldEntity also counts its memo entity's
        /// fields.
        /// </summary>
        protected virtual bool GetHasExtraFields()
        {
            return HasTableExtraFields;
        }

        #region ICustomTypeDescriptor members

        /// <summary />
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return AttributeCollection.Empty;
        }

        /// <summary />
        string ICustomTypeDescriptor.GetClassName()
        {
            return null;
        }

        /// <summary />
        string ICustomTypeDescriptor.GetComponentName()
        {
            return null;
        }

        /// <summary />
        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return null;
        }

        /// <summary />
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return null;
        }

        /// <summary />
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return null;
        }

        /// <summary />
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return null;
        }

        /// <summary />
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        /// <summary />
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        /// <summary />
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            // Descriptor-based consumers see the class's declared properties followed by the
            // extra fields; no attributes means no filter.
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        /// <summary />
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            var declaredProperties = TypeDescriptor.GetProperties(this, attributes, true).Cast<PropertyDescriptor>();
            return new PropertyDescriptorCollection(declaredProperties.Concat(ExtraFieldPropertyCollection.Cast<PropertyDescriptor>()).ToArray());
        }

        /// <summary />
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion
    }
}
