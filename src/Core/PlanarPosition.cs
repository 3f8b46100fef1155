/*
 * Latitude and longitude in degrees with altitude and heading, plus a flat approximation for metre
 * offsets between two positions. DistanceTo scales longitude by this position's latitude, not the
 * other's.
 */
using System;

namespace Core
{
    public class PlanarPosition
    {
        private double north, east, altitude, heading;  //north = lat, east = lon, altitude = alt, heading = hdg
        /// <summary>
        /// Copies the backing fields rather than the virtual properties, so subclass overrides of
        /// those properties do not change what is copied.
        /// </summary>
        public PlanarPosition Clone() {
            PlanarPosition copy = new PlanarPosition();
            copy.Latitude = this.north;
            copy.Longitude = this.east;
            copy.Altitude = this.altitude;
            copy.Heading = this.heading;
            return copy;
        }
        public virtual double Latitude { get { return this.north; } set { this.north = value; } }
        public virtual double Longitude { get { return this.east; } set { this.east = value; } }
        public virtual double Altitude { get { return this.altitude; } set { this.altitude = value; } }
        public virtual double Heading { get { return this.heading; } set { this.heading = value; } }
        /// <summary>
        /// Cosine of the latitude shrinks the longitude degree toward the poles; Units.ToRadians is taken
        /// here to convert the latitude for Math.Cos.
        /// </summary>
        public double LatitudeScale { get { return Math.Abs(Math.Cos(Units.ToRadians(this.Latitude))); } }
        /// <summary>
        /// Example: at latitude 60 LatitudeScale is 0.5, so a longitude degree spans 55566 m; at
        /// the poles the scale is 0 and DegreesPerLongitudeMeter becomes infinite.
        /// </summary>
        public double MetersPerDegree { get { return 111132; } }
        public double DegreesPerMeter { get { return 1 / this.MetersPerDegree; } }
        public double MetersPerLongitudeDegree { get { return this.MetersPerDegree * this.LatitudeScale; } }
        public double DegreesPerLongitudeMeter { get { return 1 / this.MetersPerLongitudeDegree; } }
        /// <summary>
        /// At latitude 60, offsets of 0.001 degrees north and east give 111.132 m and 55.566 m,
        /// about 124.25 m in all.
        /// </summary>
        public double DistanceTo(PlanarPosition other) { return Math.Sqrt(Math.Pow(this.EastMeters(other), 2) + Math.Pow(this.NorthMeters(other), 2)); }
        public double EastMeters(PlanarPosition other) { return this.EastDelta(other) * this.MetersPerLongitudeDegree; }
        public double NorthMeters(PlanarPosition other) { return this.NorthDelta(other) * this.MetersPerDegree; }
        /// <summary>
        /// Deltas are other minus this, so a positive NorthMeters means other lies north.
        /// </summary>
        public double NorthDelta(PlanarPosition other) { return other.Latitude - this.Latitude; }
        public double EastDelta(PlanarPosition other) { return other.Longitude - this.Longitude; }
    }
}
