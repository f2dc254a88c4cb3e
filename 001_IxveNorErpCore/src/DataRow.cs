/*
 * A row is a list of DataFields that is searched by name, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxveNor.Erp.Core {
    public class DataRow : List<DataField> {
        public DataRow() { }
        public DataRow(IEnumerable<DataField> fields) : base(fields) { }

        public DataField GetField(string name) {
            // Returns the first field that matches, so with duplicate names, such as "Id" and
            // "ID", the earlier one wins. If no field matches, it returns null.
            return this.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public T GetValue<T>(string name) {
            return GetField(name).GetValue<T>();
        }

        public object this[string name] => GetField(name).Value;
    }
}
