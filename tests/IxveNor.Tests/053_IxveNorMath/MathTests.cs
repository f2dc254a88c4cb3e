/*
 * Tests the tolerant double extensions, commercial rounding and the geographic area and point
 * types. The double checks show that values a tiny representation error apart count as equal,
 * whole or zero. The area checks show containment, also across the 180° meridian, and growing an
 * area by another area or by margins. The point checks show how longitude wraps and latitude is
 * clamped.
 */
using IxveNor.Math;
using IxveNor.Math.Geography;
using Xunit;

// Not "IxveNor.Tests.Math": a namespace named Math under IxveNor.Tests would hide System.Math in every test.
namespace IxveNor.Tests.Mathematik
{
    public class MathTests
    {
        [Fact]
        public void DoubleComparisonsTolerateRepresentationError()
        {
            // In binary doubles 0.1 + 0.2 is not exactly 0.3, yet IstGleich counts them as equal.
            Assert.True((0.1 + 0.2).IstGleich(0.3));
            Assert.True(1e6.IstGleich(1e6 + 1e-7));
            // A gap of 1e-9 at 1.0 still counts as smaller, while a gap of 1e-7 at 1e6 counts as
            // equal.
            Assert.True(1.0.IstKleinerAls(1.0 + 1e-9));
            Assert.True(1e-13.IstNull());
            Assert.True(3.0000000000001.IstGanzzahlig());
            // Floor treats 2.9999999999999 as 3 instead of cutting it down to 2.
            Assert.Equal(3.0, 2.9999999999999.Floor());
            Assert.True((-1.0).IstVorzeichenVerschieden(2.0));
        }

        [Fact]
        public void RundeKaufmaennischRoundsHalfAwayFromZero()
        {
            // The second argument 100 rounds to hundredths; 2.345 has no exact binary form, yet it
            // rounds up to 2.35, and -2.345 rounds away from zero to -2.35.
            Assert.Equal(2.35, DoubleExtension.RundeKaufmaennisch(2.345, 100));
            Assert.Equal(-2.35, DoubleExtension.RundeKaufmaennisch(-2.345, 100));
            Assert.Equal(2.34, DoubleExtension.RundeKaufmaennisch(2.344, 100));
            // A factor of 0 returns the value unchanged.
            Assert.Equal(2.345, DoubleExtension.RundeKaufmaennisch(2.345, 0));
        }

        [Fact]
        public void GeographyAreaIsInsideAndExpand()
        {
            // The four values behave as west, north, east and south: Expand(1, 1) lowers the first
            // and fourth and raises the second and third.
            var area = new GeographyArea(10, 50, 20, 40);

            // IsInside asks whether the receiver lies within the argument, so swapping the two
            // areas flips the result.
            Assert.True(new GeographyArea(12, 48, 18, 42).IsInside(area));
            Assert.False(area.IsInside(new GeographyArea(12, 48, 18, 42)));
            // A west value above the east value means the area crosses the 180° meridian, and
            // containment is checked across it.
            Assert.True(new GeographyArea(175, 5, -175, -5).IsInside(new GeographyArea(170, 10, -170, -10)));

            // Expanding by an area gives the bounding box of both: west min(10, 30) = 10, north
            // max(50, 60) = 60, east max(20, 35) = 35, south min(40, 55) = 40.
            Assert.Equal(new GeographyArea(10, 60, 35, 40), area.Expand(new GeographyArea(30, 60, 35, 55)));
            Assert.Equal(new GeographyArea(9, 51, 21, 39), area.Expand(1, 1));
            // Shrinking by more than the area's size collapses it onto its centre, 15 and 45,
            // instead of turning it inside out.
            Assert.Equal(new GeographyArea(15, 45, 15, 45), area.Expand(-100, -100));
        }

        [Fact]
        public void AreaSpanningMostLongitudesIsNotInsideDateLineArea()
        {
            var dateLineArea = new GeographyArea(170, 10, -170, -10);

            // West -175 and east 175 span 350° without crossing the 180° meridian, so this area
            // covers almost all longitudes and is not inside the narrow area across it.
            Assert.False(new GeographyArea(-175, 5, 175, -5).IsInside(dateLineArea));
        }

        [Fact]
        public void GeographyPointWrapsLongitudeAndClampsLatitude()
        {
            // Longitude 190 wraps round to -170, and latitude 95 is clamped to 90.
            var point = new GeographyPoint(190, 95);
            Assert.Equal(-170, point.Longitude);
            Assert.Equal(90, point.Latitude);

            // Longitude -180 is stored as 180, and latitude -95 is clamped to -90.
            Assert.Equal(new GeographyPoint(180, -90), new GeographyPoint(-180, -95));
        }
    }
}
