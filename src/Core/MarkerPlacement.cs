/*
 * Holds one marker placement's settings and drives its single active maneuver. Create turns a
 * parsed MarshPlacingJ entry into a placement, clamping optional values and logging and using a
 * default when a lookup fails. UpdateManeuver works out the wanted maneuver identifier and swaps
 * the running maneuver when they differ, MarkPending lets throttled updates be skipped for a short
 * window, and StopManeuver undoes the Sequencer count that each Maneuver constructor adds.
 */
using System;
using IxveRia;
using Maneuvers;
using StringCatalog;

namespace Core
{
    public class MarkerPlacement
    {
        public Form1 Host;
        public uint Sequence;    //unique uint to determine priority
        public ReadyState Origin;
        public ItemCollection Source;
        public SpotEntry Spot;
        public PlanarPosition Position = new PlanarPosition();
        private string name;
        private double radius, approachAngle;
        private bool hasLockedHeading;
        private double lockedHeading;
        private string markerName, lightName, signalName;
        private bool isOnGround;
        public bool IsVisible;
        public Maneuver ActiveManeuver;
        /// <summary>
        /// Set by MarkPending; while set, throttled UpdateManeuver calls return early until it is
        /// more than 0.2 seconds old.
        /// </summary>
        private System.Nullable<DateTime> pendingSince = null;
        /// <summary>
        /// Shared by all instances; each constructor takes the current value and then increments
        /// it, so sequences count up from 0 in construction order.
        /// </summary>
        private static uint nextSequence = 0;
        public MarkerPlacement(ReadyState origin, string name, double latitude, double longitude, double altitude, bool isOnGround, double radius, double approachAngle, bool hasLockedHeading, double lockedHeading, string markerName, string lightName, string signalName, Form1 host, ItemCollection source)
        {
            this.Sequence = nextSequence;
            this.Origin = origin;
            this.Name = name;
            this.Position.Latitude = latitude;
            this.Position.Longitude = longitude;
            this.Position.Altitude = altitude;
            this.IsOnGround = isOnGround;
            this.Radius = radius;
            this.ApproachAngle = approachAngle;
            this.HasLockedHeading = hasLockedHeading;
            this.LockedHeading = lockedHeading;
            this.MarkerName = markerName;
            this.LightName = lightName;
            this.SignalName = signalName;
            this.Host = host;
            this.Source = source;
            this.Spot = null;
            nextSequence++;
        }
        /// <summary>
        /// Optional values are read only when host.Validated is true; otherwise the placement is on
        /// the ground at altitude 0 with radius 8, approach angle 12, no locked heading, and the
        /// Strings.Q() value for marker, light and signal.
        /// </summary>
        public static MarkerPlacement Create(MarshPlacingJ entry, Form1 host) {
            double altitude;
            bool onGround;
            if (host.Validated && entry.Alt.HasValue) {
                altitude = entry.Alt.Value;
                onGround = false;
            }
            else {
                altitude = 0;
                onGround = true;
            }
            // Unlike the other lookups, the model lookup ignores host.Validated; a null Character
            // picks Strings.F(), and a null lookup result is logged with the current file and
            // replaced by the same value.
            string model = entry.Character != null ? host.FindModelId(entry.Character) : Strings.F();
            if (model == null) {
                host.Log(host.CurrentFile + Strings.ct() + entry.Character + Strings.cU(), Strings.c(), true);
                model = Strings.F();
            }
            double radius;
            if (host.Validated && entry.Radius.HasValue) {
                // Radius goes to Units.Clamp with bounds 6 and 30, approach angle with 10 and 40,
                // and locked heading with 0 and 359.
                radius = Units.Clamp(entry.Radius.Value, 6, 30);
            }
            else {radius = 8;}
            double approachAngle;
            if (host.Validated && entry.ApproachAngle.HasValue) {
                approachAngle = Units.Clamp(entry.ApproachAngle.Value, 10, 40);
            }
            else {approachAngle = 12;}
            bool hasLockedHeading;
            double lockedHeading;
            if (host.Validated && entry.LockedHeading.HasValue) {
                hasLockedHeading = true;
                lockedHeading = Units.Clamp(entry.LockedHeading.Value, 0, 359);
            }
            else {
                hasLockedHeading = false;
                lockedHeading = 0;
            }
            // Marker, light and signal share one pattern: look up only when validated and named,
            // and log and replace a null result with Strings.Q().
            string marker = host.Validated && entry.Marker != null ? host.FindMarkerId(entry.Marker) : Strings.Q();
            if (marker == null) {
                host.Log(host.CurrentFile + Strings.cu() + entry.Marker + Strings.cU(), Strings.c(), true);
                marker = Strings.Q();
            }
            string light = host.Validated && entry.Light != null ? host.FindLightId(entry.Light) : Strings.Q();
            if (light == null) {
                host.Log(host.CurrentFile + Strings.cV() + entry.Light + Strings.cU(), Strings.c(), true);
                light = Strings.Q();
            }
            string signal = host.Validated && entry.Signal != null ? host.FindSignalId(entry.Signal) : Strings.Q();
            if (signal == null) {
                host.Log(host.CurrentFile + Strings.cv() + entry.Signal + Strings.cU(), Strings.c(), true);
                signal = Strings.Q();
            }
            return new MarkerPlacement(ReadyState.File, model, entry.Lat, entry.Lon, altitude, onGround, radius, approachAngle, hasLockedHeading, lockedHeading, marker, light, signal, host, null);
        }
        
        public string Name { get { return this.name; } set { this.name = value; } }
        public double Radius { get { return this.radius; } set { this.radius = value; } }
        public double ApproachAngle { get { return this.approachAngle; } set { this.approachAngle = value; } }
        public bool HasLockedHeading { get { return this.hasLockedHeading; } set { this.hasLockedHeading = value; } }
        public double LockedHeading { get { return this.lockedHeading; } set { this.lockedHeading = value; } }
        public string MarkerName { get { return this.markerName; } set { this.markerName = value; } }
        public string LightName { get { return this.lightName; } set { this.lightName = value; } }
        public string SignalName { get { return this.signalName; } set { this.signalName = value; } }
        public bool IsOnGround { get { return this.isOnGround; } set { this.isOnGround = value; } }

        public void ShowInfo() {
            // Nothing is logged unless the host shows details; altitude is written only for
            // airborne placements and the locked heading only when one is set.
            if (this.Host.DetailsVisible) {
                this.Host.Log(Strings.cW() + this.Sequence.ToString(), Strings.a(), false);
                this.Host.Log(Strings.cw() + this.Host.FindModelText(this.Name) + Strings.aw() + this.Name + Strings.aX(), Strings.a(), false);
                this.Host.Log(string.Format(Strings.cX(), this.Position.Latitude), Strings.a(), false);
                this.Host.Log(string.Format(Strings.cx(), this.Position.Longitude), Strings.a(), false);
                if (!this.IsOnGround) {
                    this.Host.Log(string.Format(Strings.cY(), this.Position.Altitude), Strings.a(), false);
                }
                this.Host.Log(string.Format(Strings.cy(), this.Radius), Strings.a(), false);
                this.Host.Log(string.Format(Strings.cZ(), this.ApproachAngle), Strings.a(), false);
                if (this.HasLockedHeading) {
                    this.Host.Log(string.Format(Strings.cz(), this.LockedHeading), Strings.a(), false);
                }
                this.Host.Log(Strings.DA() + this.Host.FindMarkerText(this.MarkerName) + Strings.aw() + this.MarkerName + Strings.aX(), Strings.a(), false);
            }
        }
        public string Title { get { return string.Format(Strings.Da(), this.Sequence, this.Host.FindModelText(this.Name)); } }
        public string Caption { get { return Strings.DB() + this.Host.FindModelText(this.Name); } }
        public void UpdateManeuver(bool throttled) {
            // Example: after MarkPending at time t, a throttled call at t+0.1 s returns at once,
            // while one at t+0.25 s clears the mark and goes on; unthrottled calls skip this check
            // and leave the mark set.
            if (this.pendingSince.HasValue && throttled) {
                if ((DateTime.Now - this.pendingSince.Value).TotalSeconds > 0.2) {
                    this.pendingSince = null;
                }
                else return;
            }
            // The active aircraft counts only if its host placement is this one; when there is no
            // active aircraft, the null-conditional makes the comparison false and gives null.
            AircraftSession aircraft = this.Host.ActiveAircraft?.Host.Placement == this ? this.Host.ActiveAircraft : null;
            // With the aircraft, the host's SelectedSignal decides; without it, a running
            // maneuver's own identifier is used so it is kept, and only an idle placement falls
            // back to SignalName.
            string kind = aircraft != null ? this.Host.SelectedSignal : this.ActiveManeuver != null ? this.ActiveManeuver.Identifier : this.SignalName;
            // A change is needed when the running identifier differs from the wanted one, or when
            // nothing runs and the wanted one is not Strings.Q(), the value for which no maneuver
            // is created.
            if ((this.ActiveManeuver != null && this.ActiveManeuver.Identifier != kind) || (this.ActiveManeuver == null && Strings.Q() != kind)) {
                if (this.ActiveManeuver != null) {
                    this.StopManeuver();
                }
                // Track kinds go to ProcedureManeuver.Create with throttled as suppressRetry,
                // while aircraft maneuvers always get true; a null result from either Create
                // leaves ActiveManeuver null.
                if (Strings.Q() != kind) {
                    // Marshaller kinds need an aircraft; without one the old maneuver is stopped and none
                    // replaces it.
                    if (Maneuver.ResolveKind(kind) == ToggleState.Marshaller) {
                        if (aircraft != null) {
                            this.ActiveManeuver = AircraftManeuver.Create(kind, aircraft, true);
                        }
                    }
                    else this.ActiveManeuver = ProcedureManeuver.Create(kind, this, throttled);
                }
            }
        }
        public void MarkPending() { this.pendingSince = DateTime.Now; }
        public void StopManeuver() {
            if (this.ActiveManeuver != null) {
                this.ActiveManeuver.Stop();
                this.ActiveManeuver = null;
                // Undoes the increment the Maneuver constructor made on its tracker; a repeat call
                // does nothing because ActiveManeuver is already null.
                this.Host.Sequencer.ActiveCount--;
            }
        }
    }
}
