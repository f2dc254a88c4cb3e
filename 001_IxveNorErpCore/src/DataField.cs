/*
 * Holds one named value of a row. Its declared Type and Name are fixed at construction, while
 * SetValue can replace the value later without checking it against Type.
 */
using System;
namespace IxveNor.Erp.Core {
    public class DataField {
        public DataField(Type type, string name, object value) {
            Type = type;
            Name = name;
            Value = value;
        }

        public Type Type { get; }
        public string Name { get; }
        public object Value { get; private set; }

        /// <summary>
        /// A null value gives default(T), so int yields 0 and a reference type yields null.
        /// Otherwise the object is cast directly, which throws InvalidCastException when it is not
        /// a T, for example a boxed int read as long.
        /// </summary>
        public T GetValue<T>() {
            if (Value == null) {
                return default(T);
            }
            return (T)Value;
        }

        public void SetValue(object value) {
            Value = value;
        }

        public override string ToString() {
            return Name + " (" + Type.Name + ")";
        }

    }
}
