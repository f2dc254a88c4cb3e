/*
 * Base for wrappers around reference values. Its implicit conversion turns a null wrapper into
 * null instead of throwing; otherwise it yields Value.
 */
using System;

namespace IxveNor.Abstractions.Types
{
    public class ValueType<T> : ValueTypeBase<T>
        where T : class
    {
        protected ValueType(T value)
            : base(value)
        {
        }

        public static implicit operator T(ValueType<T> v)
        {
            if (v == null)
            {
                return default;
            }

            return v.Value;
        }
    }
}
