using System;
using Core;

namespace App.SimObjects
{
    /// <summary>
    /// Shows a beacon object at a copy of the track's position, so moving the beacon never moves
    /// the track.
    /// </summary>
    public class BeaconGuidance : AircraftGuidance
    {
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
        public AircraftMarshaller vessel;
        public OwnshipGuidance(string name, AircraftMarshaller vessel) : base(name, ManeuverKind.Marshaller, vessel.Owner.FlightTracker)
        {
            this.vessel = vessel;
        }

        /// <summary>
        /// Returns null for any name other than bq(). Callers must allow for that.
        /// </summary>
        public static OwnshipGuidance Create(string name, AircraftMarshaller vessel, bool suppressRetry)
        {
            if (Phrases.Strings.bq() == name)
            {
                return new ApproachGuidance(name, vessel, suppressRetry);
            }

            return null;
        }
    }
    
    public abstract class AircraftGuidance : Maneuver
    {
        public AircraftTrack aircraft;
        public AircraftGuidance(string name, AircraftTrack aircraft) : base(name, ManeuverKind.Track, aircraft.Owner.FlightTracker)
        {
            this.aircraft = aircraft;
        }
        
        /// <summary>
        /// Returns null for any name other than bQ(). The track then stays without a maneuver.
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
        public ApproachGuidance(string name, AircraftMarshaller vessel, bool suppressRetry) : base(name, vessel)
        {
            marker = new AircraftPosition(Phrases.Strings.HT(), ((PositionBase)vessel).Position.Clone(), vessel.OnGround, vessel.Owner);
            // Placed at its offset before the request is made. Otherwise the object would first
            // appear at the vessel's own position.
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
        /// 90° clockwise from the vessel heading, wrapped to 0..360. For example, 300 gives 30.
        /// </summary>
        private double MarkerHeading
        {
            get => GeoMath.Normalize360(vessel.Heading + 90);
        }

        private double OffsetBearing
        {
            get => GeoMath.Normalize360(GeoMath.Reciprocal(GeoMath.ToBearingFromMath(MarkerHeading)));
        }

        /// <summary>
        /// The altitude factor plus a fixed 3. For example, a factor of 2 gives 5.
        /// </summary>
        private double OffsetDistance
        {
            get => vessel.Owner.GetAltitudeFactor + 3;
        }

        /// <summary>
        /// Offsets from the host's position along OffsetBearing, scaled by the vessel's degrees per
        /// metre. Altitude is taken from the vessel, not the host.
        /// </summary>
        public override void Refresh()
        {
            ((PositionBase)marker).Position.SetLatitude(((PositionBase)vessel.host).Position.GetLatitude() + OffsetDistance * ((PositionBase)vessel).Position.DegreesPerMeterLat() * Math.Sin(GeoMath.ToRadians(OffsetBearing)));
            ((PositionBase)marker).Position.SetLongitude(((PositionBase)vessel.host).Position.GetLongitude() + OffsetDistance * ((PositionBase)vessel).Position.DegreesPerMeterLon() * Math.Cos(GeoMath.ToRadians(OffsetBearing)));
            ((PositionBase)marker).Position.SetAltitude(((PositionBase)vessel).Position.GetAltitude());
            ((PositionBase)marker).Position.SetHeading(MarkerHeading);
            // Without a spawned object only the stored coordinates change. They take effect when
            // the object appears.
            if (marker.HasObject())
            {
                marker.Reposition();
            }
        }
    }
}
