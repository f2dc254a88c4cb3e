/*
 * Small extension helpers for empty-list checks and membership tests using default equality.
 */
using System.Collections;
using System.Linq;

namespace IxveNor.StandardXmlReader.Helper
{
    public static class Extensions
    {
        public static bool IsNullOrEmpty(this IList list)
        {
            return list == null || list.Count == 0;
        }

        public static bool IsOneOf<T>(this T self, params T[] values)
        {
            return values.Contains(self);
        }

        /// <summary>
        /// True when any element of self is among values; an empty sequence gives false.
        /// </summary>
        public static bool IsOneOf<T>(this System.Collections.Generic.IEnumerable<T> self, params T[] values)
        {
            return self.Any(x => x.IsOneOf(values));
        }
    }
}
