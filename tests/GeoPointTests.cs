using Core;
using Xunit;

namespace Tests
{
    public class GeoPointTests
    {
        private static GeoPoint At(double latitude, double longitude)
        {
            GeoPoint point = new GeoPoint();
            point.SetLatitude(latitude);
            point.SetLongitude(longitude);
            return point;
        }

        [Fact]
        public void DistanceUsesAFlatPlaneScaledByTheLatitude()
        {
            // 111132 m per degree of latitude; at 60° a degree of longitude is half that.
            Assert.Equal(111132.0, At(0, 0).DistanceTo(At(1, 0)), 6);
            Assert.Equal(55566.0, At(60, 0).DistanceTo(At(60, 1)), 6);
            // 3-4-5: 300 m north and 400 m east of a point on the equator.
            Assert.Equal(500.0, At(0, 0).DistanceTo(At(300 / 111132.0, 400 / 111132.0)), 6);
        }

        [Fact]
        public void CompassBearingCountsClockwiseFromNorth()
        {
            GeoPoint origin = At(0, 0);
            Assert.Equal(0.0, origin.CompassBearingTo(At(1, 0)), 6);
            Assert.Equal(90.0, origin.CompassBearingTo(At(0, 1)), 6);
            Assert.Equal(225.0, origin.CompassBearingTo(At(-1, -1)), 6);
            origin.SetHeading(90);
            Assert.Equal(270.0, origin.RelativeBearingTo(At(1, 0)), 6);
        }
    }
}
