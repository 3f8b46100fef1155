/*
 * Stores a position as latitude and longitude in degrees, plus altitude and heading, behind
 * virtual getters and setters, and derives local flat-earth distances and bearings from them. The
 * distance and bearing methods read through the virtual getters, so a subclass that overrides the
 * getters changes the geometry too. An offset to another point scales each degree difference by a
 * meters-per-degree rate. Latitude uses a fixed rate, and longitude uses that rate times the
 * absolute cosine of this point's latitude. DistanceTo combines the two offsets by Pythagoras.
 */
using System;

namespace Core
{
    public class GeoPoint
    {
        private double latitude;
        private double longitude;
        private double altitude;
        private double heading;

        public GeoPoint Clone()
        {
            GeoPoint copy = new GeoPoint();

            copy.SetLatitude(latitude);
            copy.SetLongitude(longitude);
            copy.SetAltitude(altitude);
            copy.SetHeading(heading);

            return copy;
        }


        public virtual double GetLatitude()
        {
            return latitude;
        }


        public virtual void SetLatitude(double value)
        {
            latitude = value;
        }

        public virtual double GetLongitude()
        {
            return longitude;
        }


        public virtual void SetLongitude(double value)
        {
            longitude = value;
        }

        public virtual double GetAltitude()
        {
            return altitude;
        }


        public virtual void SetAltitude(double value)
        {
            altitude = value;
        }

        public virtual double GetHeading()
        {
            return heading;
        }


        public virtual void SetHeading(double value)
        {
            heading = value;
        }

        public double AbsCosLatitude()
        {
            return Math.Abs(Math.Cos(GeoMath.ToRadians(GetLatitude())));
        }

        /// <summary>
        /// A constant that ignores latitude, so degrees of latitude convert to meters at this one
        /// rate everywhere.
        /// </summary>
        public double  MetersPerDegreeLat()
        {
            return 111132.0;
        }

        public double DegreesPerMeterLat()
        {
            return 1.0 / MetersPerDegreeLat();
        }

        /// <summary>
        /// Shrinks with the cosine of this point's latitude: at 60 degrees it is 111132 * 0.5 =
        /// 55566 meters per degree. Near a pole the cosine approaches zero, so DegreesPerMeterLon
        /// becomes very large.
        /// </summary>
        public double MetersPerDegreeLon()
        {
            return MetersPerDegreeLat() * AbsCosLatitude();
        }

        public double DegreesPerMeterLon()
        {
            return 1.0 / MetersPerDegreeLon();
        }

        /// <summary>
        /// Longitude is scaled at this point's latitude, not the other point's. Example: offsets of
        /// 300 m east and 400 m north give 500 m.
        /// </summary>
        public double DistanceTo(GeoPoint other)
        {
            return Math.Sqrt(Math.Pow(EastOffset(other), 2) + Math.Pow(NorthOffset(other), 2));
        }

        public double EastOffset(GeoPoint other)
        {
            return DeltaLongitude(other) * MetersPerDegreeLon();
        }

        public double NorthOffset(GeoPoint other)
        {
            return DeltaLatitude(other) * MetersPerDegreeLat();
        }

        public double DeltaLatitude(GeoPoint other)
        {
            return other.GetLatitude() - GetLatitude();
        }

        public double DeltaLongitude(GeoPoint other)
        {
            return other.GetLongitude() - GetLongitude();
        }

        /// <summary>
        /// Atan2 takes north as y and east as x, so the angle is measured counterclockwise from
        /// east. A point due east gives 0, due north gives 90 and due west gives 180.
        /// </summary>
        public double BearingTo(GeoPoint other)
        {
            return GeoMath.Normalize360(GeoMath.ToDegrees(Math.Atan2(NorthOffset(other), EastOffset(other))));
        }

        public double CompassBearingTo(GeoPoint other)
        {
            return GeoMath.ToMathFromBearing(BearingTo(other));
        }

        public double RelativeBearingTo(GeoPoint other)
        {
            return GeoMath.Normalize360(CompassBearingTo(other) - GetHeading());
        }
    }
}
