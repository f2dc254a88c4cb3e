/*
 * Exposes one DataField as a read-only bindable property of a DataRow, so list controls can show
 * row fields as columns. The name and type are taken from the field passed in, and values are
 * looked up by that name in whatever row is asked for.
 */
using System;
using System.ComponentModel;

namespace IxveNor.Erp.Core {
    public class DataFieldPropertyDescriptor : PropertyDescriptor {
        public DataFieldPropertyDescriptor(DataField dataField) : base(dataField.Name, null) {
            this.DataField = dataField;
            PropertyType = this.DataField.Type;
            IsReadOnly = true;
            ComponentType = typeof(DataRow);
        }

        private DataField DataField { get; }

        public override Type ComponentType { get; }
        public override bool IsReadOnly { get; }
        public override Type PropertyType { get; }

        public override bool CanResetValue(object component) {
            return false;
        }

        /// <summary>
        /// Works for any DataRow holding a field of the same name, matched case-insensitively by
        /// DataRow. A null component gives null.
        /// </summary>
        public override object GetValue(object component) {
            return ((DataRow)component)?[this.DataField.Name];
        }

        public override void ResetValue(object component) {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// CanResetValue returns false and both mutators throw NotSupportedException, consistent
        /// with IsReadOnly being true.
        /// </summary>
        public override void SetValue(object component, object value) {
            throw new System.NotSupportedException();
        }

        public override bool ShouldSerializeValue(object component) {
            return false;
        }
    }
}
