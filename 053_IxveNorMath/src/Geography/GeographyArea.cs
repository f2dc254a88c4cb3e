/*
 * Models a latitude/longitude rectangle by its north-west and south-east corners, tests whether it
 * lies inside another rectangle, and grows or shrinks it. The corners are GeographyPoint
 * instances, so longitudes are wrapped and latitudes clamped on construction, and the edge
 * properties read those values back. A left longitude above the right one marks a box crossing the
 * ±180° meridian, which IsInside and the scalar Expand handle specially. Every Expand returns a
 * new area or this.
 */
using System;

namespace IxveNor.Math.Geography
{
    public class GeographyArea : IEquatable<GeographyArea>
    {
        public GeographyArea(double leftLongitude, double topLatitude, double rightLongitude, double bottomLatitude)
        {
            // Checked on the raw arguments, before latitudes are clamped; equal latitudes pass.
            if (topLatitude < bottomLatitude)
            {
                throw new ArgumentOutOfRangeException("topLatitude must be greather/equal than bottomLatidude");
            }

            LeftTopPoint = new GeographyPoint(leftLongitude, topLatitude);
            RightBottomPoint = new GeographyPoint(rightLongitude, bottomLatitude);
        }

        public GeographyPoint LeftTopPoint { get; }

        public GeographyPoint RightBottomPoint { get; }

        public double LeftLongitude
        {
            get { return LeftTopPoint.Longitude; }
        }

        public double RightLongitude
        {
            get { return RightBottomPoint.Longitude; }
        }

        public double TopLatitude
        {
            get { return LeftTopPoint.Latitude; }
        }

        public double BottomLatitude
        {
            get { return RightBottomPoint.Latitude; }
        }

        public bool IsInside(GeographyArea otherArea)
        {
            if (otherArea == null)
            {
                return false;
            }

            // otherArea crosses the antimeridian, e.g. 170..-170 covers 170..180 and -180..-170.
            if (otherArea.LeftLongitude > otherArea.RightLongitude)
            {
                bool isLeftOfAntiMeridian = LeftLongitude >= otherArea.LeftLongitude;
                bool isRightOfAntiMeridian = RightLongitude <= otherArea.RightLongitude;
                // A crossing area must fit both halves; a non-crossing one needs only one, so
                // against 170..-170 both 172..178 and -179..-175 pass.
                bool isLongitudeInside = LeftLongitude > RightLongitude
                    ? isLeftOfAntiMeridian && isRightOfAntiMeridian
                    : isLeftOfAntiMeridian || isRightOfAntiMeridian;

                return isLongitudeInside && otherArea.TopLatitude >= TopLatitude && BottomLatitude >= otherArea.BottomLatitude;
            }
            else
                return otherArea.LeftLongitude <= LeftLongitude
                    && RightLongitude <= otherArea.RightLongitude
                    && otherArea.TopLatitude >= TopLatitude
                    && BottomLatitude >= otherArea.BottomLatitude;
        }

        public GeographyArea Expand(GeographyArea otherArea)
        {
            if (otherArea == null)
            {
                return this;
            }

            // Both inputs have top ≥ bottom, so the new top ≥ the new bottom and the constructor
            // never throws.
            double newLeftLongitude = System.Math.Min(LeftLongitude, otherArea.LeftLongitude);
            double newRightLongitude = System.Math.Max(RightLongitude, otherArea.RightLongitude);
            double newTopLatitude = System.Math.Max(TopLatitude, otherArea.TopLatitude);
            double newBottomLatitude = System.Math.Min(BottomLatitude, otherArea.BottomLatitude);
            return new GeographyArea(newLeftLongitude, newTopLatitude, newRightLongitude, newBottomLatitude);
        }

        public GeographyArea Expand(double longitude, double latitude)
        {
            // Negative amounts shrink the area, limited to half the width so the edges meet but
            // never cross: for 10..50, -30 is limited to -20, giving 30..30.
            double maxNegativeLongitudeShift = -(RightLongitude - LeftLongitude) / 2;
            if (LeftLongitude > RightLongitude)
            {
                // A crossing area has a negative Right - Left, so 180 is subtracted: 170..-170
                // gives 170 - 180 = -10, half its 20° span.
                maxNegativeLongitudeShift -= 180;
            }

            if (longitude < maxNegativeLongitudeShift)
            {
                longitude = maxNegativeLongitudeShift;
            }

            // For 20..60, any shrink past -20 stops at top = bottom = 40.
            var maxNegativeLatitudeShift = -(TopLatitude - BottomLatitude) / 2;
            if (latitude < maxNegativeLatitudeShift)
            {
                latitude = maxNegativeLatitudeShift;
            }

            // GeographyPoint clamps growth past ±90 and wraps growth past ±180.
            return new GeographyArea(LeftLongitude - longitude, TopLatitude + latitude, RightLongitude + longitude, BottomLatitude - latitude);
        }

        #region Methods overrides

        public override bool Equals(object obj)
        {
            if (obj is GeographyArea)
            {
                return Equals(obj as GeographyArea);
            }

            // Non-area objects, including null, fall back to reference equality.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Methods overrides

        #region IEquatable<GeographyArea> implementation

        public bool Equals(GeographyArea otherArea)
        {
            // Exact comparison of the normalized corner coordinates, with no tolerance.
            return otherArea != null
                && LeftTopPoint.Equals(otherArea.LeftTopPoint)
                && RightBottomPoint.Equals(otherArea.RightBottomPoint);
        }

        #endregion IEquatable<GeographyArea> implementation

        #region ToString

        public override string ToString()
        {
            return string.Format("{0} - {1}", LeftTopPoint, RightBottomPoint);
        }

        #endregion ToString
    }
}
