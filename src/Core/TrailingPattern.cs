/*
 * Places a second AircraftPosition, the trailer, offset from the pattern's host and facing the
 * reverse of the context heading, and keeps it there. Refresh recomputes the trailer's position
 * and heading, and moves the object once it exists. SetAltitude and Stop pass straight to the
 * trailer.
 */
using App.SimObjects;
using System;

namespace Core
{
    public class TrailingPattern : SimplePattern
    {
        private AircraftPosition trailer;

        public TrailingPattern(string name, AircraftMarshaller marshaller) : base(name, marshaller)
        {
            this.trailer = new AircraftPosition(Phrases.Strings.GH(), null, marshaller.OnGround, marshaller.Owner);
            // Refresh runs before the RequestBase is created, so the trailer already holds its
            // position when that request later builds its init position from it.
            this.Refresh();

            new RequestBase(trailer);
        }

        public override void Stop()
        {
            trailer.Remove();
        }

        public override void SetAltitude(double altitude)
        {
            trailer.SetAltitude(altitude);
        }

        private double TrailHeading()
        {
            // Example: a context heading of 90 gives 270 before normalizing.
            return GeoMath.Normalize360(Context.Heading + 180);
        }

        private double OffsetAngle()
        {
            return GeoMath.Normalize360(GeoMath.Reciprocal(GeoMath.ToBearingFromMath(this.TrailHeading())));
        }

        private double OffsetDistance()
        {
            return 4.0;
        }

        public override void Refresh()
        {
            // The offset is OffsetDistance scaled by degrees per meter, with the sine of the angle
            // applied to latitude and the cosine to longitude. Altitude is taken from
            // Context.Position, not from the host.
            trailer.Position.SetLatitude(Context.host.Position.GetLatitude() + this.OffsetDistance() * Context.Position.DegreesPerMeterLat() * Math.Sin(GeoMath.ToRadians(this.OffsetAngle())));
            trailer.Position.SetLongitude(Context.host.Position.GetLongitude() + this.OffsetDistance() * Context.Position.DegreesPerMeterLon() * Math.Cos(GeoMath.ToRadians(this.OffsetAngle())));
            trailer.Position.SetAltitude(Context.Position.GetAltitude());
            trailer.Position.SetHeading(this.TrailHeading());

            if (trailer.HasObject())
            {
                trailer.Reposition();
            }
        }
    }
}
