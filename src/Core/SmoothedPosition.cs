/*
 * Position whose latitude, longitude and altitude return the mean of the last five writes; heading
 * is not smoothed.
 */
namespace Core
{
    public class SmoothedPosition : PlanarPosition
    {
        private const uint SampleCount = 5;
        /// <summary>
        /// The buffers start at 0, so a single write of 50 reads back as 10.
        /// </summary>
        private RollingAverage north = new RollingAverage(0, SampleCount), east = new RollingAverage(0, SampleCount), altitude = new RollingAverage(0, SampleCount);
        public override double Latitude { get { return this.north.Average; } set { this.north.Add(value); } }
        public override double Longitude { get { return this.east.Average; } set { this.east.Add(value); } }
        public override double Altitude { get { return this.altitude.Average; } set { this.altitude.Add(value); } }
    }
}
