/*
 * Wraps an int. Its implicit conversion targets int?, so a null wrapper becomes null rather than
 * throwing.
 */
namespace IxveNor.Abstractions.Types
{
    public class ValueTypeInt32 : ValueTypeBase<int>
    {
        protected ValueTypeInt32(int value)
            : base(value)
        {
        }

        public static implicit operator int?(ValueTypeInt32 v)
        {
            if (v == null)
            {
                return default;
            }

            return v.Value;
        }
    }
}
