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
            // Refresh runs before the request, so the trailer holds its offset position when the
            // request is created.
            this.Refresh();

            new RequestBase(trailer);
        }

        public override void Stop()
        {
            trailer.Spawn();
        }

        public override void Advance(double step)
        {
            trailer.SetAltitude(step);
        }

        private double TrailHeading()
        {
            // Opposite the context heading: heading 90 gives 270.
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
            trailer.Position.A(Context.host.Position.A() + this.OffsetDistance() * Context.Position.d() * Math.Sin(GeoMath.ToRadians(this.OffsetAngle())));
            trailer.Position.a(Context.host.Position.a() + this.OffsetDistance() * Context.Position.e() * Math.Cos(GeoMath.ToRadians(this.OffsetAngle())));
            trailer.Position.B(Context.Position.B());
            trailer.Position.b(this.TrailHeading());

            // Repositions only once a simulator object exists; before that, only the stored
            // position changes.
            if (trailer.HasObject())
            {
                trailer.Reposition();
            }
        }
    }
}
