/*
 * Keeps a follower SimObject 20 m from the aircraft host's position, along a bearing derived from
 * the aircraft heading turned 90 degrees, at the aircraft's altitude and facing the side heading.
 * The follower is placed once, then handed to RetryingRequest, and later Update calls resend its
 * position only after it has an object id.
 */
using System;
using Core;
using StringCatalog;

namespace Maneuvers
{
    public class PursuitManeuver : AircraftManeuver
    {
        private SimObject follower;
        public PursuitManeuver(string identifier, AircraftSession aircraft, bool suppressRetry) : base(identifier, aircraft) {
            this.follower = new SimObject(Strings.DU(), aircraft.Position.Clone(), aircraft.isOnGround, aircraft.owner);
            // Runs before the request is made, so the follower's first position is already offset;
            // IsSpawned is still false here, so nothing is sent.
            this.Update();
            new RetryingRequest(this.follower, suppressRetry);
        }
        public override void Stop() {
            this.follower.Resync();
        }
        public override void SetAltitude(double altitude) {
            this.follower.UpdatePosition(altitude);
        }
        /// <summary>
        /// Aircraft heading turned 90 degrees, normalised by Units.NormalizeDegrees.
        /// </summary>
        private double SideHeading { get { return Units.NormalizeDegrees(this.Aircraft.Heading + 90); } }
        private double OffsetBearing { get { return Units.NormalizeDegrees(Units.Reciprocal(Units.ToBearingFromMath(this.SideHeading))); } }
        private double OffsetDistance { get { return 20; } }
        public override void Update() {
            // 20 m becomes about 0.00018 degrees of latitude (20 / 111132), scaled by the sine of
            // the bearing; longitude uses the latitude-scaled factor and the cosine.
            this.follower.Position.Latitude = this.Aircraft.Host.Position.Latitude + this.OffsetDistance * this.Aircraft.Position.DegreesPerMeter * Math.Sin(Units.ToRadians(this.OffsetBearing));
            this.follower.Position.Longitude = this.Aircraft.Host.Position.Longitude + this.OffsetDistance * this.Aircraft.Position.DegreesPerLongitudeMeter * Math.Cos(Units.ToRadians(this.OffsetBearing));
            this.follower.Position.Altitude = this.Aircraft.Position.Altitude;
            this.follower.Position.Heading = this.SideHeading;
            if (this.follower.IsSpawned) {
                this.follower.Spawn(true);
            }
        }
    }
}
