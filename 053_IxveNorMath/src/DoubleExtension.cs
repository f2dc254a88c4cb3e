/*
 * Compares doubles with a tolerance instead of exactly, and builds sign tests, integer checks,
 * rounding and commercial rounding on top of it. Every relational method goes through
 * CompareValue, which asks SameValue whether the two numbers are close enough to be equal and only
 * otherwise orders them with <. Zero tests use the fixed margin DoubleResolution, while SameValue
 * scales its margin with the smaller magnitude.
 */
using System;

namespace IxveNor.Math
{
    public static class DoubleExtension
    {
        #region members

        private const double FuzzFactor = 1000;
        private const double DoubleResolution = 1e-12;

        public enum Verhaeltnisse
        {
            Kleiner,
            Gleich,
            Groesser
        }

        #endregion members

        #region general functions

        public static bool IstNull(this double @this)
        {
            return IsZero(@this);
        }

        public static bool IstKleinerNull(this double @this)
        {
            return CompareValue(@this, 0.0) == Verhaeltnisse.Kleiner;
        }

        public static bool IstGroesserNull(this double @this)
        {
            return CompareValue(@this, 0.0) == Verhaeltnisse.Groesser;
        }

        public static bool IstNichtNull(this double @this)
        {
            return !IsZero(@this);
        }

        public static bool IstGanzzahlig(this double @this)
        {
            // Integral means within tolerance of the rounded value: 2.9999999999999 counts, since
            // the difference is 1e-13 and the margin is about 3e-12.
            return CompareValue(@this, System.Math.Round(@this)) == Verhaeltnisse.Gleich;
        }

        #endregion general functions

        #region Relational functions

        public static bool IstKleinerAls(this double @this, double b)
        {
            return CompareValue(@this, b) == Verhaeltnisse.Kleiner;
        }

        /// <summary>
        /// Less or equal than
        /// </summary>
        public static bool IstKleinerGleich(this double @this, double b)
        {
            return CompareValue(@this, b) != Verhaeltnisse.Groesser;
        }

        public static bool IstGleich(this double @this, double b)
        {
            return CompareValue(@this, b) == Verhaeltnisse.Gleich;
        }

        public static bool IstGroesserGleich(this double @this, double b)
        {
            return CompareValue(@this, b) != Verhaeltnisse.Kleiner;
        }

        public static bool IstGroesserAls(this double @this, double b)
        {
            return CompareValue(@this, b) == Verhaeltnisse.Groesser;
        }

        public static bool IstUngleich(this double @this, double b)
        {
            return CompareValue(@this, b) != Verhaeltnisse.Gleich;
        }

        public static bool IstVorzeichenVerschieden(this double @this, double b)
        {
            // A value within DoubleResolution of zero has no sign here, so the result is then
            // false.
            return (@this.IstGroesserNull() && b.IstKleinerNull()) ||
                (@this.IstKleinerNull() && b.IstGroesserNull());
        }

        #endregion Relational functions

        #region arithmetic operations

        public static double Ceiling(this double @this)
        {
            // Near-integers snap to their rounded value: 3.0000000000001 yields 3, where
            // Math.Ceiling alone would give 4.
            if (@this.IstGanzzahlig())
                return System.Math.Round(@this);

            return System.Math.Ceiling(@this);
        }

        public static double Floor(this double @this)
        {
            if (@this.IstGanzzahlig())
                return System.Math.Round(@this);

            return System.Math.Floor(@this);
        }

        /// <summary>
        /// Liefert -1, 0 oder +1, je nachdem, ob @this &lt; 0.0, =0.0 oder &gt;0.0 ist
        /// </summary>
        public static double Sign(this double @this)
        {
            // Near-zero values report 0; otherwise Math.Sign's integer result is widened to
            // double.
            if (IsZero(@this))
                return 0.0;
            else
                return System.Math.Sign(@this);
        }

        /// <summary>
        /// Liefert den Wert gerundet entsprechend den übergebenen Parametern
        /// </summary>
        /// <param name="rundungsFaktor">10 runden auf die 1. Dezimalstelle (nach dem Komma)</param>
        public static double RundeKaufmaennisch(double wert, int rundungsFaktor)
        {
            // A factor of 0 would divide by zero below, so the value comes back unrounded.
            if (rundungsFaktor == 0 || wert.IstNull())
                return wert;

            double ergebnis = wert * (double)rundungsFaktor;
            // Rounding works on the magnitude and the sign is restored at the end, so halves go
            // away from zero: -2.345 at factor 100 gives -2.35.
            bool isNegativ = wert < 0;

            if (isNegativ)
                ergebnis = -ergebnis;

            // Adding 0.5 and truncating rounds half up: 2.345 at factor 100 scales to about 234.5,
            // and Truncate(234.5 + 0.5 + epsilon) / 100 = 2.35.
            double fuzzValue = 1.0E-15;
            double baseEpsillon = 0.5;
            // epsilon is at least 1e-15 and grows with the magnitude; it lifts a product that
            // binary representation left just below a .5 boundary over that boundary.
            double epsilon = System.Math.Max(ergebnis * fuzzValue, fuzzValue);

            // kaufmännisches Runden nach dem Komma
            ergebnis = System.Math.Truncate(ergebnis + baseEpsillon + epsilon) / (double)rundungsFaktor;

            if (isNegativ)
                return -ergebnis;

            return ergebnis;
        }

        #endregion arithmetic operations

        #region Helpers

        private static bool IsZero(double a)
        {
            // 1e-12 counts as zero, 2e-12 does not.
            return System.Math.Abs(a) <= DoubleResolution;
        }

        private static bool SameValue(double a, double b)
        {
            // The margin is DoubleResolution times the smaller magnitude, but never less than
            // DoubleResolution: 1e6 and 1e6 + 5e-7 get a margin of 1e-6 and are equal.
            double fuzz = System.Math.Max(System.Math.Min(System.Math.Abs(a), System.Math.Abs(b)) * DoubleResolution, DoubleResolution);

            return (a > b) ? (a - b) <= fuzz : (b - a) <= fuzz;
        }

        private static Verhaeltnisse CompareValue(double a, double b)
        {
            if (SameValue(a, b))
                return Verhaeltnisse.Gleich;
            else
                return a < b ? Verhaeltnisse.Kleiner : Verhaeltnisse.Groesser;
        }

        #endregion Helpers
    }
}
