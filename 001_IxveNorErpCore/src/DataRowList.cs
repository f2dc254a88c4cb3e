/*
 * A list of DataRows that describes its columns to data binding through ITypedList and
 * IListSource. The column set is taken from the fields of the first row, and each field becomes a
 * DataFieldPropertyDescriptor.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxveNor.Erp.Core {
    public class DataRowList : List<DataRow>, ITypedList, IListSource {
        private PropertyDescriptorCollection _propertyDescriptorCollection;

        public DataRowList() { }

        public DataRowList(IEnumerable<DataRow> dataRows) {
            AddRange(dataRows);
        }

        private PropertyDescriptorCollection PropertyDescriptorCollection {
            get {
                // The collection is built on first use and then reused. If the list is empty at
                // that moment, the empty collection stays cached even after rows are added. Rows
                // added later are not re-read.
                return _propertyDescriptorCollection ?? (_propertyDescriptorCollection = CreatePropertyDescripterCollection());
            }
        }

        private PropertyDescriptorCollection CreatePropertyDescripterCollection() {
            if (Count > 0) {
                var properties = new List<PropertyDescriptor>();
                foreach (var field in this.First()) {
                    properties.Add(new DataFieldPropertyDescriptor(field));
                }
                return new PropertyDescriptorCollection(properties.ToArray());
            } else {
                return new PropertyDescriptorCollection(new PropertyDescriptor[]{});
            }
        }

        /// <summary>
        /// listAccessors is ignored, so every request gets the same flat column set.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) {
            return PropertyDescriptorCollection;
        }

        public string GetListName(PropertyDescriptor[] listAccessors) {
            return typeof(DataRow).Name;
        }

        /// <summary>
        /// Binding gets this list itself, holding DataRow items.
        /// </summary>
        public IList GetList() {
            return this;
        }

        public bool ContainsListCollection => true;
    }
}
