/*
 * Groups a Daten, Mandant and Jahr database name into one value. Equals and != both defer to ==,
 * which compares the three names in turn. Any of the names may be null, and null equals only null.
 */
using System.Collections.Generic;

namespace IxveNor.Abstractions.Types
{
    /// <summary>
    /// Equality and GetHashCode both ignore case, so "A" and "a" compare equal and hash alike.
    /// </summary>
    public struct MultiDatabaseIdentifier
	{
        public string DatenDatabaseName { get; set; }
        public string MandantDatabaseName { get; set; }
        public string JahrDatabaseName { get; set; }

        public override bool Equals(object obj)
        {
            // Any other type, including null or a boxed value of another type, gives false.
            if (obj is MultiDatabaseIdentifier)
            {
                var other = (MultiDatabaseIdentifier)obj;
                return this == other;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            var hashCode = 704786219;
            // Each name is hashed with the same OrdinalIgnoreCase comparer that == uses and folded
            // in with a multiply-and-add step, with null contributing 0. This keeps "SL_A" and
            // "sl_a" at the same hash, as == requires.
            hashCode = hashCode * -1521134295 + (DatenDatabaseName == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(DatenDatabaseName));
            hashCode = hashCode * -1521134295 + (MandantDatabaseName == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(MandantDatabaseName));
            hashCode = hashCode * -1521134295 + (JahrDatabaseName == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(JahrDatabaseName));
            return hashCode;
        }

        public static bool operator ==(MultiDatabaseIdentifier lhs, MultiDatabaseIdentifier rhs)
        {
			return string.Equals(lhs.DatenDatabaseName, rhs.DatenDatabaseName, System.StringComparison.OrdinalIgnoreCase)
				&& string.Equals(lhs.MandantDatabaseName, rhs.MandantDatabaseName, System.StringComparison.OrdinalIgnoreCase)
				&& string.Equals(lhs.JahrDatabaseName, rhs.JahrDatabaseName, System.StringComparison.OrdinalIgnoreCase);
        }
        public static bool operator !=(MultiDatabaseIdentifier lhs, MultiDatabaseIdentifier rhs)
        {
            return !(lhs == rhs);
        }
    }
}
