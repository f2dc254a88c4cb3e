/*
 * Base for wrapper types that hold one immutable value of T and take equality, hashing, ordering
 * and text from it. Derived types supply the value through the protected constructor. Equals and
 * GetHashCode use the default equality comparer of T, and the ordering operators go through
 * CompareTo and the comparable interfaces of T.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.Abstractions.Types
{
    public class ValueTypeBase<T> : IEquatable<ValueTypeBase<T>>, IComparable
    {
        protected ValueTypeBase(T value)
        {
            Value = value;
        }

        public T Value { get; }

        /// <summary>
        /// Compares only the wrapped values, not the runtime types, so two different subclasses
        /// over the same T with equal values count as equal.
        /// </summary>
        public virtual bool Equals(ValueTypeBase<T> other)
        {
            if (other is null)
            {
                return false;
            }
            return EqualityComparer<T>.Default.Equals(Value, other.Value);
        }

        /// <summary>
        /// A bare T is accepted too: a wrapper around 5 equals the int 5 boxed as an object.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (obj is ValueTypeBase<T> other)
            {
                return Equals(other);
            }

            if (obj is T value)
            {
                return EqualityComparer<T>.Default.Equals(Value, value);
            }

            return false;
        }

        /// <summary>
        /// Uses the same default comparer as Equals, so equal wrappers hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer<T>.Default.GetHashCode(Value);
        }

        /// <summary>
        /// A null Value prints as an empty string instead of throwing.
        /// </summary>
        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// A null argument returns 1. IComparable&lt;T&gt; is tried before IComparable, so wrappers
        /// of 3 and 5 give a negative result. A non-wrapper argument or a T that cannot be compared
        /// returns 0.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other is null)
            {
                return 1;
            }

            if (other is ValueTypeBase<T> otherValueTypeBase)
            {
                var thisObject = Value as IComparable<T>;
                if (thisObject != null)
                {
                    return thisObject.CompareTo(otherValueTypeBase.Value);
                }

                var thisIComparable = Value as IComparable;
                if (thisIComparable != null)
                {
                    return thisIComparable.CompareTo(otherValueTypeBase.Value);
                }
            }

            return 0;
        }

        /// <summary>
        /// Static object.Equals settles the both-null and one-null cases first, then calls the
        /// virtual Equals(object).
        /// </summary>
        public static bool operator ==(ValueTypeBase<T> left, ValueTypeBase<T> right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ValueTypeBase<T> left, ValueTypeBase<T> right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// left must be non-null because CompareTo is called on it. A null right makes left count
        /// as greater.
        /// </summary>
        public static bool operator <(ValueTypeBase<T> left, ValueTypeBase<T> right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator >(ValueTypeBase<T> left, ValueTypeBase<T> right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator <=(ValueTypeBase<T> left, ValueTypeBase<T> right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >=(ValueTypeBase<T> left, ValueTypeBase<T> right)
        {
            return left.CompareTo(right) >= 0;
        }
    }
}
