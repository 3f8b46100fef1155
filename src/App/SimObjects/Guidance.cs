/*
 * Creates and manages guidance objects placed in the simulator. Each guidance is a Maneuver, and
 * the Maneuver constructor counts it in the owner's registry. The two Create factories pick a
 * concrete class by name and return null for any other name. BeaconGuidance puts an object at the
 * track's position and leaves it there, while ApproachGuidance puts a marker beside the
 * marshaller's host and moves it on every Refresh. Stop removes the placed object, and SetAltitude
 * passes the altitude on to it.
 */
using System;
using Core;

namespace App.SimObjects
{
    public class BeaconGuidance : AircraftGuidance
    {
        /// <summary>
        /// Built once from a clone of the track's position. Nothing here moves it afterwards,
        /// because the inherited Refresh does nothing.
        /// </summary>
        private AircraftPosition beacon;

        public BeaconGuidance(string name, AircraftTrack track, bool suppressRetry) : base(name, track)
        {
            beacon = new AircraftPosition(Phrases.Strings.Hs(), track.Position.Clone(), track.AltitudeUnknown, track.Owner);
            new RetryRequest(beacon, suppressRetry);
        }

        public override void Stop()
        {
            beacon.Remove();
        }

        public override void SetAltitude(double altitude)
        {
            beacon.SetAltitude(altitude);
        }
    }

    public abstract class OwnshipGuidance : Maneuver
    {
        public AircraftMarshaller marshaller;
        public OwnshipGuidance(string name, AircraftMarshaller marshaller) : base(name, ManeuverKind.Marshaller, marshaller.Owner.ManeuverRegistry)
        {
            this.marshaller = marshaller;
        }

        /// <summary>
        /// Returns ApproachGuidance only when the name equals bq(), the same name that ParseKind
        /// maps to Marshaller. Every other name gives null.
        /// </summary>
        public static OwnshipGuidance Create(string name, AircraftMarshaller marshaller, bool suppressRetry)
        {
            if (Phrases.Strings.bq() == name)
            {
                return new ApproachGuidance(name, marshaller, suppressRetry);
            }

            return null;
        }
    }
    
    public abstract class AircraftGuidance : Maneuver
    {
        public AircraftTrack aircraft;
        public AircraftGuidance(string name, AircraftTrack aircraft) : base(name, ManeuverKind.Track, aircraft.Owner.ManeuverRegistry)
        {
            this.aircraft = aircraft;
        }
        
        /// <summary>
        /// Returns BeaconGuidance only for the bQ() name and null for every other name, so a
        /// caller's CurrentManeuver can end up null.
        /// </summary>
        public static AircraftGuidance Create(string name, AircraftTrack aircraft, bool suppressRetry)
        {
            if (Phrases.Strings.bQ() == name)
            {
                return new BeaconGuidance(name, aircraft, suppressRetry);
            }

            return null;
        }

        public override void Refresh()
        {

        }
    }

    public class ApproachGuidance : OwnshipGuidance
    {
        private AircraftPosition marker;
        public ApproachGuidance(string name, AircraftMarshaller marshaller, bool suppressRetry) : base(name, marshaller)
        {
            marker = new AircraftPosition(Phrases.Strings.HT(), marshaller.Position.Clone(), marshaller.OnGround, marshaller.Owner);
            // Placed at its offset before the request is made. Otherwise the object would first
            // appear at the marshaller's own position.
            this.Refresh();
            new RetryRequest(marker, suppressRetry);
        }

        public override void Stop()
        {
            marker.Remove();
        }

        public override void SetAltitude(double altitude)
        {
            marker.SetAltitude(altitude);
        }
        
        /// <summary>
        /// 90° clockwise from the marshaller heading, wrapped to 0..360. For example, 300 gives 30.
        /// </summary>
        private double MarkerHeading
        {
            get => GeoMath.Normalize360(marshaller.Heading + 90);
        }

        /// <summary>
        /// MarkerHeading converted by GeoMath.ToBearingFromMath, then turned to its reciprocal and
        /// wrapped to 0..360. Refresh uses its sine for the latitude offset and its cosine for the
        /// longitude offset.
        /// </summary>
        private double OffsetBearing
        {
            get => GeoMath.Normalize360(GeoMath.Reciprocal(GeoMath.ToBearingFromMath(MarkerHeading)));
        }

        /// <summary>
        /// The radius factor plus a fixed 3. For example, a factor of 2 gives 5.
        /// </summary>
        private double OffsetDistance
        {
            get => marshaller.Owner.GetRadiusFactor + 3;
        }

        /// <summary>
        /// Offsets from the host's position along OffsetBearing, scaled by the marshaller's degrees per
        /// metre. Altitude is taken from the marshaller, not the host.
        /// </summary>
        public override void Refresh()
        {
            // The offset is in metres. For example, an OffsetDistance of 5 with a sine of 1 moves
            // the latitude by 5 times DegreesPerMeterLat.
            marker.Position.SetLatitude(marshaller.host.Position.GetLatitude() + OffsetDistance * marshaller.Position.DegreesPerMeterLat() * Math.Sin(GeoMath.ToRadians(OffsetBearing)));
            marker.Position.SetLongitude(marshaller.host.Position.GetLongitude() + OffsetDistance * marshaller.Position.DegreesPerMeterLon() * Math.Cos(GeoMath.ToRadians(OffsetBearing)));
            marker.Position.SetAltitude(marshaller.Position.GetAltitude());
            marker.Position.SetHeading(MarkerHeading);
            // Until the object exists, only the stored position changes. Reposition is called once
            // the object is there.
            if (marker.HasObject())
            {
                marker.Reposition();
            }
        }
    }
}
