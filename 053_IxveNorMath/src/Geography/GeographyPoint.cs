/*
 * Holds one immutable longitude/latitude pair normalized at construction: longitude is wrapped
 * into the range (-180, 180] and latitude is cut off at ±90. Equality compares both coordinates
 * exactly.
 */
using System;

namespace IxveNor.Math.Geography
{
    public class GeographyPoint : IEquatable<GeographyPoint>
    {
        public GeographyPoint(double longitude, double latitude)
        {
            // Wrapping keeps points past the date line meaningful, so 190 becomes -170; latitude
            // has no such wraparound and is simply clamped.
            Longitude = ClampWithOverflow(longitude, -180, 180);
            Latitude = Clamp(latitude, -90, 90);
        }

        public double Longitude { get; }

        public double Latitude { get; }

        #region function Overrides

        public bool Equals(GeographyPoint other)
        {
            return other != null
                && Longitude == other.Longitude
                && Latitude == other.Latitude;
        }

        public override bool Equals(object obj)
        {
            if (obj is GeographyPoint)
            {
                return Equals(obj as GeographyPoint);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion function Overrides

        #region ToString

        public override string ToString()
        {
            // Uses the current culture's number format, so the decimal separator can vary.
            return string.Format("({0}, {1})", Longitude, Latitude);
        }

        #endregion ToString

        #region Helpers

        private static double ClampWithOverflow(double value, double minimumValue, double maximumValue)
        {
            if (minimumValue > maximumValue)
            {
                throw new ArgumentException("minimumValue must be less or equal than maximumValue");
            }

            double minMaxDelta = maximumValue - minimumValue;
            // multiply counts how many full spans value lies above maximumValue, rounded up: for
            // 190, ceil(10/360) = 1 gives -170; for -180, ceil(-1) = -1 gives 180, so -180 maps to
            // 180 while 180 stays.
            var multiply = System.Math.Ceiling((value - maximumValue) / minMaxDelta);
            return value - (minMaxDelta * multiply);
        }

        private static double Clamp(double value, int minimumValue, int maximumValue)
        {
            if (minimumValue > maximumValue)
            {
                throw new ArgumentException("minimumValue must be less or equal than maximumValue");
            }

            if (value < minimumValue)
            {
                return minimumValue;
            }

            if (value > maximumValue)
            {
                return maximumValue;
            }

            return value;
        }

        #endregion Helpers
    }
}
