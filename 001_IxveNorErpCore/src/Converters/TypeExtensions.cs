using System;

namespace IxveNor.Converters {
    public static class TypeExtensions {
        /// <summary>
        /// True when type is the given type itself or its Nullable&lt;&gt; form.
        /// </summary>
        public static bool IsTypeOrNullableType(this Type type, Type otherType) {
            return type == otherType || Nullable.GetUnderlyingType(type) == otherType;
        }
    }
}
