/*
 * Converts MandantenLand values to and from text. TryParse accepts long and short country codes,
 * ignoring case. One Parse overload throws on unknown text and the other falls back to a given
 * default. ToStorageValue writes the short form.
 */
using System;

namespace IxveNor.Abstractions
{
    public static class MandantenLandExtensions
    {
        /// <summary>
        /// Also throws for null, since TryParse rejects it.
        /// </summary>
        public static MandantenLand Parse(string text)
        {
            if (!TryParse(text, out var value))
            {
                throw new ArgumentOutOfRangeException(nameof(text), text, "Ungültiges Mandantenland '" + text + "'");
            }
            return value.Value;
        }

        /// <param name="defaultMandantenLand">Wird zurückgegeben, wenn kein Mandantenland geparst werden konnte.</param>
        public static MandantenLand Parse(string text, MandantenLand defaultMandantenLand)
        {
            if (!TryParse(text, out var value))
            {
                return defaultMandantenLand;
            }
            return value.Value;
        }

        /// <summary>
        /// "D"/"DE", "A"/"AT" and "CH" are accepted in any case, so "de" parses to Deutschland and
        /// ToStorageValue turns it back into "D". Null or any other text returns false with a null
        /// out value.
        /// </summary>
        public static bool TryParse(string text, out MandantenLand? mandantenLand)
        {
            if (SameText(text, "D") || SameText(text, "DE"))
            {
                mandantenLand = MandantenLand.Deutschland;
                return true;
            }

            if (SameText(text, "A") || SameText(text, "AT"))
            {
                mandantenLand = MandantenLand.Oesterreich;
                return true;
            }

            if (SameText(text, "CH"))
            {
                mandantenLand = MandantenLand.Schweiz;
                return true;
            }

            mandantenLand = null;
            return false;
        }

        public static string ToStorageValue(this MandantenLand self)
        {
            switch (self)
            {
                case MandantenLand.Deutschland:
                    return "D";
                case MandantenLand.Oesterreich:
                    return "A";
                case MandantenLand.Schweiz:
                    return "CH";
                default:
                    // Any value outside the three members, such as a cast integer, throws.
                    throw new ArgumentOutOfRangeException(nameof(self), (int)self, "Ungültiges Mandantenland");
            }
        }

        static bool SameText(string textA, string textB)
        {
            return string.Equals(textA, textB, StringComparison.OrdinalIgnoreCase);
        }
    }
}
