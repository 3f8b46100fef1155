/*
 * Places a simulated ground marshaller beside a host aircraft and drives its animation from the
 * state of the user's own aircraft. The constructor places it and starts it in OnGND. Each data
 * reply copies the reported position into Position. When the radius, heading, host heading or
 * object id has changed, the reply also re-places the marshaller and refreshes the attached
 * patterns and the current maneuver. Once IsInitialized holds, Tick runs the heading, altitude,
 * phase, warning, wave-off and animation steps in a fixed order and sends the result to the user
 * object. The measurement caches are cleared at the start of each Tick, so each cached angle is
 * computed once and reused until the next Tick.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Core;
using Microsoft.FlightSimulator.SimConnect;

namespace App.SimObjects
{
    /// <summary>
    /// Owner comes in through the base constructor and supplies the settings, the SimConnect
    /// connection and OwnAircraft. host supplies the reference point used for placement, height and
    /// ground distance.
    /// </summary>
    public class AircraftMarshaller : AircraftPosition
    {
        /// <summary>
        /// Request for the linked aircraft. Its Position anchors placement, HeightAboveGround and
        /// GroundDistance, and Remove tears it down together with the marshaller.
        /// </summary>
        public AircraftDataRequest host;

        /// <summary>
        /// Stays false until the end of the first Tick. The first Tick logs once and skips
        /// UpdateHeading, CorrectAltitude and CheckEnrouteTransition.
        /// </summary>
        private bool hasTicked;

        /// <summary>
        /// UpdateRollOffset overwrites this on every Tick before SendAnimationState, so the initial
        /// 100 is never what gets sent from Tick.
        /// </summary>
        public double RollOffset = 100;

        /// <summary>
        /// Ground distance from the host, in metres. In Landing, being under this while
        /// HeightAboveGround is under LandingDistance selects Land.
        /// </summary>
        private const double CloseDistance = 2;

        /// <summary>
        /// Marshaller-to-aircraft distance under which a near-ground phase crouches, provided
        /// height is also under 3.
        /// </summary>
        private const double CrouchDistance = 5;

        /// <summary>
        /// Has two uses in Landing: a ground-distance limit for MoveBack and a height limit for
        /// Land.
        /// </summary>
        private const double LandingDistance = 1.5;

        /// <summary>
        /// Passed to HoldsFor in UpdatePhase. When it holds, any phase drops to OnGND.
        /// </summary>
        private const double GroundHoldThreshold = 1;

        /// <summary>
        /// 0.2 seconds. This is how long a Mark...Check call pauses the marker, light or model
        /// check.
        /// </summary>
        private const double RecheckInterval = 2.0 / 10;

        /// <summary>
        /// Height above the host, in metres, that separates TakeOff from Departure and Approach
        /// from Landing.
        /// </summary>
        private const double DepartureHeight = 20;

        /// <summary>
        /// An airborne phase other than Enroute switches to Enroute above this height, and Enroute
        /// drops to Approach below it.
        /// </summary>
        private const double EnrouteHeight = 40;

        /// <summary>
        /// Snapshot written by UpdatePosition. OnDataReceived compares these four fields with
        /// current values to decide whether to re-place the marshaller.
        /// </summary>
        private double lastRadiusValue;

        private double lastHeading;

        private double lastHostHeading;

        private uint lastObjectId;

        private const IxveRia.Phase InitialPhase = IxveRia.Phase.OnGND;

        private const IxveRia.Animation InitialAnimation = IxveRia.Animation.Idle;

        /// <summary>
        /// Written only through SetPhase. UpdatePhase changes it at most one step per call.
        /// </summary>
        public IxveRia.Phase CurrentPhase;

        /// <summary>
        /// Points opposite the own aircraft's heading while on the ground, and opposite
        /// WindDirection while airborne.
        /// </summary>
        private double targetHeading;

        /// <summary>
        /// Passed through GeoMath.ToBearingFromMath before the placement math and normalised before
        /// it is sent in BuildInitPosition.
        /// </summary>
        public double Heading;

        /// <summary>
        /// While this is false, the next UpdateHeading snaps Heading straight to the target instead
        /// of turning toward it.
        /// </summary>
        private bool headingInitialized;

        /// <summary>
        /// Null whenever the turning conditions fail, so the first call after they resume only
        /// stamps the time and takes no step.
        /// </summary>
        private DateTime? lastHeadingUpdate;

        /// <summary>
        /// Set when UpdatePhase drops to OnGND and cleared on take-off. For 7 seconds after it is
        /// set, the ground animation can show CutOff.
        /// </summary>
        private DateTime? cutOffStart;

        /// <summary>
        /// Stamped on the first tick of an unbroken warning. UpdateWaveOff compares it with
        /// waveOffDelay.
        /// </summary>
        private DateTime? warningStart;

        private bool warningActive;

        private bool waveOffActive;

        /// <summary>
        /// GroundDistance seen by the previous CorrectAltitude call. It starts at 0, so the first
        /// call cannot register a crossing.
        /// </summary>
        private double lastGroundDistance;

        /// <summary>
        /// Seconds a warning must last in Landing before a wave-off starts.
        /// </summary>
        private double waveOffDelay = 2;

        public IxveRia.Animation CurrentAnimation = IxveRia.Animation.Idle;

        /// <summary>
        /// Phase at the previous CheckEnrouteTransition, or null before that method first runs.
        /// </summary>
        private IxveRia.Phase? lastPhase;

        /// <summary>
        /// Tick resets this and AddReason builds it up. It is logged only when the animation
        /// changes.
        /// </summary>
        private string reasonText;

        private string warningText;

        /// <summary>
        /// Active marker pattern, or null. markerCheckTime pauses reevaluation after
        /// MarkMarkerCheck.
        /// </summary>
        private PatternBase markerPattern;

        private DateTime? markerCheckTime;

        private SimplePattern lightPattern;

        private DateTime? lightCheckTime;

        private DateTime? statusCheckTime;

        /// <summary>
        /// Per-tick caches for the measurement methods below. ResetCache clears every one of them
        /// at the start of Tick.
        /// </summary>
        private double? focalFactorCache;

        private GeoPoint projectedPositionCache;

        private double? bearingCache;

        private double? relativeBearingCache;

        private double? clampedBearingCache;

        private double? approachAngleErrorCache;

        private double? targetApproachAngleCache;

        private double? minApproachAngleCache;

        private double? clampedApproachAngleCache;

        /// <summary>
        /// Starts from a clone of the aircraft's position and marks the aircraft active. Heading is
        /// taken from the owner only when heading sync is enabled, and the phase is set to OnGND
        /// before InitialRequest is constructed with this marshaller.
        /// </summary>
        public AircraftMarshaller(AircraftDataRequest request, IxveRia.Form1 owner) : base(request.Aircraft.Designation, request.Aircraft.Position.Clone(), request.Aircraft.AltitudeUnknown, owner)
        {
            host = request;
            request.Aircraft.IsActive = true;

            if (owner.HeadingEnabled) { Heading = owner.GetHeadingValue; }
            SetPhase(IxveRia.Phase.OnGND);

            new InitialRequest(this);
        }

        /// <summary>
        /// Altitude of the linked aircraft. The marshaller, its patterns, its maneuver and the host
        /// are raised to this value.
        /// </summary>
        public double PlacementAltitude()
        {
            return host.Aircraft.Position.GetAltitude();
        }

        /// <summary>
        /// After the base has handled the reply, the marshaller is re-placed beside the host and
        /// subscribes to its own position data.
        /// </summary>
        public override void ApplyReceivedData(RequestBase request)
        {
            base.ApplyReceivedData(request);
            UpdatePosition();
            RequestAircraftData();
        }

        public void ShowPlacementDetails()
        {
            host.Aircraft.ShowDetails();
        }

        private void UpdateMarker()
        {
            // MarkMarkerCheck suppresses re-evaluation for RecheckInterval (0.2 s). After that the
            // stamp is cleared and checking resumes each tick.
            if (markerCheckTime.HasValue)
            {
                if ((DateTime.Now - markerCheckTime.Value).TotalSeconds > RecheckInterval)
                {
                    markerCheckTime = null;
                }
                else
                {
                    return;
                }
            }

            // An existing pattern is stopped when the selected id differs from its Kind or
            // CanStart fails. A new pattern is created only when the id differs from
            // Phrases.Strings.bL() and CanStart holds. Switching from one valid id to another
            // therefore stops the old pattern and creates the new one in the same call.
            string markerId = Owner.SelectedMarkerId;
            bool canStart = PatternBase.CanStart(markerId, Owner);
            if ((markerPattern != null && (markerPattern.Kind != markerId || !canStart)) || (markerPattern == null && Phrases.Strings.bL() != markerId && canStart))
            {
                if (markerPattern != null)
                {
                    StopMarker();
                }
                if (Phrases.Strings.bL() != markerId && canStart)
                {
                    markerPattern = PatternBase.Create(markerId, this);
                }
            }
        }

        /// <summary>
        /// Called from outside to pause UpdateMarker for RecheckInterval.
        /// </summary>
        public void MarkMarkerCheck()
        {
            markerCheckTime = DateTime.Now;
        }

        private void StopMarker()
        {
            if (markerPattern != null)
            {
                markerPattern.Stop();
                markerPattern = null;
            }
        }

        /// <summary>
        /// Uses the same pause-then-compare scheme as UpdateMarker, applied to
        /// Owner.SelectedLightId and the light pattern.
        /// </summary>
        private void UpdateLight()
        {
            if (lightCheckTime.HasValue)
            {
                if ((DateTime.Now - lightCheckTime.Value).TotalSeconds > RecheckInterval)
                {
                    lightCheckTime = null;
                }
                else
                {
                    return;
                }
            }

            string lightId = Owner.SelectedLightId;
            bool canStart = SimplePattern.CanStart(lightId, Owner);
            if ((lightPattern != null && (lightPattern.Kind != lightId || !canStart)) || (lightPattern == null && Phrases.Strings.bL() != lightId && canStart))
            {
                if (lightPattern != null)
                {
                    StopLight();
                }
                if (Phrases.Strings.bL() != lightId && canStart)
                {
                    lightPattern = SimplePattern.Create(lightId, this);
                }
            }
        }

        public void MarkLightCheck()
        {
            lightCheckTime = DateTime.Now;
        }

        private void StopLight()
        {
            if (lightPattern != null)
            {
                lightPattern.Stop();
                lightPattern = null;
            }
        }

        /// <summary>
        /// Removes the host request first, then stops both patterns and clears a maneuver of kind
        /// Marshaller, and finally runs the base removal.
        /// </summary>
        public override void Remove()
        {
            host.Remove();
            if (markerPattern != null)
            {
                StopMarker();
            }
            if (lightPattern != null)
            {
                StopLight();
            }

            // A maneuver that needs the marshaller (kind Marshaller) goes with it.
            if (host.Aircraft.CurrentManeuver != null)
            {
                if (host.Aircraft.CurrentManeuver.Kind == ManeuverKind.Marshaller)
                {
                    host.Aircraft.ClearManeuver();
                }
            }
            base.Remove();
        }

        /// <summary>
        /// Asks for PositionStateAlt on this object every visual frame. Replies arrive in
        /// OnDataReceived.
        /// </summary>
        private void RequestAircraftData()
        {
            Owner.Connection.RequestDataOnSimObject((IxveRia.Form1.RequestId)DataRequestId, IxveRia.Form1.DataDefinition.PositionStateAlt, ObjectId, SIMCONNECT_PERIOD.VISUAL_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0u, 0u, 0u);
        }

        /// <summary>
        /// Always takes the sim's reported latitude, longitude, altitude and heading. Only when a
        /// placement input has changed does it overwrite latitude and longitude through
        /// UpdatePosition and refresh the marker, light and maneuver so they follow the new spot.
        /// </summary>
        public override void OnDataReceived(SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            base.OnDataReceived(data);
            var record = (IxveRia.Form1.LocationRecord)data.dwData[0];

            Position.SetLatitude(record.Latitude);
            Position.SetLongitude(record.Longitude);
            Position.SetAltitude(record.Altitude);
            Position.SetHeading(record.Heading);
            if (Owner.GetRadiusValue != lastRadiusValue || Heading != lastHeading || host.Position.GetHeading() != lastHostHeading || ObjectId != lastObjectId)
            {
                UpdatePosition();
                if (markerPattern != null)
                {
                    markerPattern.Refresh();
                }
                if (lightPattern != null)
                {
                    lightPattern.Refresh();
                }

                if (host.Aircraft.CurrentManeuver != null)
                {
                    host.Aircraft.CurrentManeuver.Refresh();
                }
            }
        }

        public void UpdatePosition()
        {
            // The snapshot is taken first, so the next reply sees no change unless an input moves
            // again.
            lastRadiusValue = Owner.GetRadiusValue;
            lastHeading = Heading;
            lastHostHeading = host.Position.GetHeading();
            lastObjectId = ObjectId;

            // The marshaller stands GetRadiusValue() metres from the host along the reciprocal
            // heading. At a reciprocal of 90 degrees, sin is 1 and cos is 0, so the whole offset
            // goes into latitude.
            Position.SetLatitude(HostPosition().GetLatitude() + Owner.GetRadiusValue * HostPosition().DegreesPerMeterLat() * Math.Sin(GeoMath.ToRadians(ReciprocalHeading())));
            Position.SetLongitude(HostPosition().GetLongitude() + Owner.GetRadiusValue * HostPosition().DegreesPerMeterLon() * Math.Cos(GeoMath.ToRadians(ReciprocalHeading())));

            // The base class is handed the Position that now holds the recomputed latitude and
            // longitude.
            base.Reposition();
        }

        /// <summary>
        /// Measured from the marshaller itself, not the host, against 5000 in DistanceTo's units.
        /// </summary>
        public bool IsFarFromAircraft()
        {
            return Position.DistanceTo(Owner.OwnAircraft.Position) > 5000.0;
        }

        /// <summary>
        /// SimConnect init positions take altitude in feet, so PlacementAltitude is converted. On
        /// the ground, altitude is sent as 0 with OnGround set to 1.
        /// </summary>
        public override SIMCONNECT_DATA_INITPOSITION BuildInitPosition()
        {
            return new SIMCONNECT_DATA_INITPOSITION
            {
                Latitude = Position.GetLatitude(),
                Longitude = Position.GetLongitude(),
                Altitude = OnGround ? 0 : GeoMath.MetersToFeet(PlacementAltitude()),
                Pitch = 0.0,
                Bank = 0.0,
                Heading = GeoMath.Normalize360(Heading),
                OnGround = OnGround ? 1u : 0u,
                Airspeed = 0u
            };
        }

        /// <summary>
        /// Logs the old Label and modelId, switches Label, then constructs a new RequestBase for
        /// this object.
        /// </summary>
        private void ApplyModel(string modelId)
        {
            Owner.Log(string.Format(Phrases.Strings.Hg(), ObjectId, Label, modelId), Phrases.Strings.a());
            Label = modelId;
            new RequestBase(this);
        }

        public void MarkStatusCheck()
        {
            statusCheckTime = DateTime.Now;
        }

        /// <summary>
        /// Uses the same pause scheme as the marker and light checks. The model is reapplied only
        /// when Owner.SelectedModelId differs from Label.
        /// </summary>
        public void UpdateStatus()
        {
            if (statusCheckTime.HasValue)
            {
                if ((DateTime.Now - statusCheckTime.Value).TotalSeconds > RecheckInterval)
                {
                    statusCheckTime = null;
                }
                else
                {
                    return;
                }
            }

            string modelId = Owner.SelectedModelId;
            if (Label != modelId)
            {
                ApplyModel(modelId);
            }
        }

        private double ConvertedHeading()
        {
            return GeoMath.ToBearingFromMath(this.Heading);
        }

        /// <summary>
        /// UpdatePosition and ProjectedPosition both offset from the host along this bearing.
        /// </summary>
        private double ReciprocalHeading()
        {
            return GeoMath.Reciprocal(ConvertedHeading());
        }

        /// <summary>
        /// The own aircraft's altitude minus the host's altitude. It is therefore relative to the
        /// host, not to the terrain under the aircraft.
        /// </summary>
        public double HeightAboveGround()
        {
            return (Owner.OwnAircraft.Position.GetAltitude() - HostPosition().GetAltitude()) * SpeedSign();
        }

        /// <summary>
        /// With PauseFactor 1, MoveDown gives (ClampedApproachAngle + 100) / 2, so 0 gives 50 and 5
        /// gives 52.5. MoveRight and MoveLeft use ClampedBearing with opposite signs. Every other
        /// animation gets 100 without the factor.
        /// </summary>
        public double GetAnimationOffset()
        {
            double num = PauseFactor();
            switch (CurrentAnimation)
            {
                case IxveRia.Animation.MoveDown:
                    return (ClampedApproachAngle() + 100.0) / 2.0 * num;
                case IxveRia.Animation.MoveRight:
                    return -ClampedBearing() * num;
                case IxveRia.Animation.MoveLeft:
                    return ClampedBearing() * num;
                default:
                    return 100.0;
            }
        }

        public bool IsAnimating()
        {
            return IxveRia.Animation.Idle != CurrentAnimation;
        }

        /// <summary>
        /// Runs only in Approach or Landing. The checks run in order and the first match sets the
        /// text, so a ground-speed warning hides the angle and vertical-speed warnings.
        /// </summary>
        private void CheckApproachWarnings()
        {
            bool wasWarningActive = warningActive;
            if (IsApproaching(Phase()))
            {
                var aircraft = Owner.OwnAircraft;
                double vsi = GeoMath.MetersPerSecondToFpm(aircraft.VerticalSpeed);
                double groundSpeedKnots = GeoMath.MetersPerSecondToKnots(aircraft.GroundSpeed);
                double airspeedKnots = GeoMath.MetersPerSecondToKnots(aircraft.Airspeed);
                double heightFeet = GeoMath.MetersToFeet(HeightAboveGround());

                // The ground-speed limit grows with height. At 200 ft it is 200 / 10 + 15 = 35
                // knots, so 40 knots warns; at 0 ft it is 15 knots.
                if (groundSpeedKnots > heightFeet / 10.0 + 15.0)
                {
                    warningText = Phrases.Strings.HH() + DescribeGroundSpeed() + Phrases.Strings.Hh() + DescribeHeight();
                    warningActive = true;
                }
                else if (ApproachAngleError() < MinApproachAngle())
                {
                    // An ApproachAngleError below MinApproachAngle means the aircraft sits too low
                    // an angle above the projected point.
                    warningText = Phrases.Strings.HI() + DescribeApproachAngle();
                    warningActive = true;
                }
                else if (vsi < -1000.0)
                {
                    // Reached when the descent is steeper than 1000 feet per minute.
                    warningText = Phrases.Strings.HH() + DescribeVerticalSpeed();
                    warningActive = true;
                }
                else if (airspeedKnots < 30.0 && vsi < -500.0) // Higher than normal and rapidly approaching ground
                {
                    warningText = Phrases.Strings.HH() + DescribeVerticalSpeed() + Phrases.Strings.Hh() + DescribeAirspeed();
                    warningActive = true;
                }
                else
                {
                    warningText = Phrases.Strings.e();
                    warningActive = false;
                }
            }
            else
            {
                warningText = Phrases.Strings.e();
                warningActive = false;
            }

            // The stamp is kept only while the warning stays on without a break, so UpdateWaveOff
            // measures continuous duration.
            if (warningActive && !warningStart.HasValue)
            {
                warningStart = DateTime.Now;
            }
            else if (!warningActive && warningStart.HasValue)
            {
                warningStart = null;
            }

            // While a wave-off is active, its status text is left alone. wasWarningActive clears the
            // status only on the tick the warning stops.
            if (!waveOffActive)
            {
                if (warningActive)
                {
                    Owner.SetStatusText(Phrases.Strings.Hi() + warningText);
                }
                else if (wasWarningActive && !warningActive)
                {
                    Owner.SetStatusText(Phrases.Strings.e());
                }
            }
        }

        /// <summary>
        /// While reasonText still equals the value Tick reset it to, the first reason replaces it.
        /// Later reasons are appended after the Phrases.Strings.HJ() separator.
        /// </summary>
        private void AddReason(string reason)
        {
            if (Phrases.Strings.e() != reasonText)
            {
                reasonText = reasonText + Phrases.Strings.HJ() + reason;
                return;
            }
            reasonText = reason;
        }

        private bool IsLanding(IxveRia.Phase phase)
        {
            return IxveRia.Phase.Landing == phase;
        }

        /// <summary>
        /// Covers the three phases where the aircraft can be near the host: TakeOff, Landing and
        /// OnGND.
        /// </summary>
        private bool IsNearGround(IxveRia.Phase phase)
        {
            return IxveRia.Phase.TakeOff == phase || IxveRia.Phase.Landing == phase || phase == IxveRia.Phase.OnGND;
        }

        private bool IsApproaching(IxveRia.Phase phase)
        {
            return IxveRia.Phase.Approach == phase || IxveRia.Phase.Landing == phase;
        }

        #region Methods - Heading

        /// <summary>
        /// In OnGND the target changes only while HoldsFor(0.0) is true. Otherwise the previous
        /// target is kept.
        /// </summary>
        private void UpdateHeading()
        {
            if (Owner.HeadingEnabled) { Heading = Owner.GetHeadingValue; return; } // If enabled, uses sim heading for synchrony
            TrackedAircraft ownAircraft = Owner.OwnAircraft;

            if (Phase() == IxveRia.Phase.OnGND)
            {
                if (Owner.OwnAircraft.HoldsFor(0.0))
                {
                    targetHeading = GeoMath.Normalize360(ownAircraft.Position.GetHeading() + 180.0);
                }
            }
            else
            {
                targetHeading = GeoMath.Normalize360(ownAircraft.WindDirection + 180.0);
            }

            DateTime now = DateTime.Now;
            if (!headingInitialized)
            {
                Heading = targetHeading;
                headingInitialized = true;
                return;
            }
            // Smooth turning happens only while HoldsFor(15.0) holds on the ground, or in Enroute
            // when the glide path is off or the aircraft is more than 3000 from the host. In any
            // other case Heading stays put and the timer is cleared.
            if ((Phase() == IxveRia.Phase.OnGND && Owner.OwnAircraft.HoldsFor(15.0)) || (IxveRia.Phase.Enroute == Phase() && (!Owner.IsGlidePathEnabled || GroundDistance() > 3000.0)))
            {
                if (lastHeadingUpdate == null)
                {
                    lastHeadingUpdate = now;
                    return;
                }
                double elapsedSeconds = (now - lastHeadingUpdate.Value).TotalSeconds;
                lastHeadingUpdate = now;
                double headingError = GeoMath.Normalize180(targetHeading - Heading);
                // The rate is 0.2 per second of the error, raised to at least 10 degrees per
                // second. An error of 30 gives 6, which is raised to 10, so over 0.5 s the step is
                // 5 degrees. A zero error gives rate 0 through Math.Sign.
                double turnRate = headingError * 0.2;
                if (Math.Abs(turnRate) < 10.0)
                {
                    turnRate = 10.0 * Math.Sign(turnRate);
                }
                double step = turnRate * elapsedSeconds;
                // When the step would overshoot the remaining error, Heading snaps to the target
                // instead.
                if (Math.Abs(step) > Math.Abs(headingError))
                {
                    Heading = targetHeading;
                    return;
                }
                Heading = GeoMath.Normalize360(Heading + step);
                return;
            }
            lastHeadingUpdate = null;
        }
        #endregion

        /// <summary>
        /// A wave-off starts when Owner.IsValidated holds, the phase is Landing, the aircraft is
        /// more than 5 from the host and a warning has lasted longer than waveOffDelay. It persists
        /// after the warning clears, and ends only when validation lapses or the phase leaves
        /// Landing.
        /// </summary>
        private void UpdateWaveOff()
        {
            if (!waveOffActive && Owner.IsValidated && IsLanding(Phase()) && GroundDistance() > 5.0 && warningActive && warningStart.HasValue && (DateTime.Now - warningStart.Value).TotalSeconds > waveOffDelay)
            {
                waveOffActive = true;
                Owner.SetStatusText(Phrases.Strings.Hj() + warningText);
                return;
            }
            if (waveOffActive && (!Owner.IsValidated || !IsLanding(Phase())))
            {
                waveOffActive = false;
                Owner.SetStatusText(Phrases.Strings.e());
            }
        }

        public double PauseFactor()
        {
            return (Phrases.Strings.e() != Owner.Signature) ? 1 : 0;
        }

        public IxveRia.Phase Phase()
        {
            return CurrentPhase;
        }

        public void SetPhase(IxveRia.Phase phase)
        {
            CurrentPhase = phase;
        }

        /// <summary>
        /// Each phase lists itself. TakeOff, Departure, Approach and Landing add one paired phase,
        /// OnGND and Enroute list only themselves, and an unlisted value gives an empty list.
        /// </summary>
        public List<IxveRia.Phase> GetNextPhases()
        {
            List<IxveRia.Phase> result;
            switch (CurrentPhase)
            {
                case IxveRia.Phase.OnGND:
                    result = new List<IxveRia.Phase>
                    {
                        IxveRia.Phase.OnGND
                    };
                    break;
                case IxveRia.Phase.TakeOff:
                    result = new List<IxveRia.Phase>
                    {
                        IxveRia.Phase.TakeOff,
                        IxveRia.Phase.Landing
                    };
                    break;
                case IxveRia.Phase.Departure:
                    result = new List<IxveRia.Phase>
                    {
                        IxveRia.Phase.Departure,
                        IxveRia.Phase.Approach
                    };
                    break;
                case IxveRia.Phase.Enroute:
                    result = new List<IxveRia.Phase>
                    {
                        IxveRia.Phase.Enroute
                    };
                    break;
                case IxveRia.Phase.Approach:
                    result = new List<IxveRia.Phase>
                    {
                        IxveRia.Phase.Approach,
                        IxveRia.Phase.Departure
                    };
                    break;
                case IxveRia.Phase.Landing:
                    result = new List<IxveRia.Phase>
                    {
                        IxveRia.Phase.Landing,
                        IxveRia.Phase.TakeOff
                    };
                    break;
                default:
                    result = new List<IxveRia.Phase>();
                    break;
            }
            return result;
        }

        #region Methods - OPM
        /// <summary>
        /// Makes at most one transition per call, tested in this order, and records the reason for
        /// it. On a climb the phase goes OnGND, then TakeOff once airborne, then Departure above
        /// 20, then Enroute above 40; a TakeOff already above 40 goes straight to Enroute because
        /// that test comes first. On descent Enroute becomes Approach below 40 and Landing below
        /// 20.
        /// </summary>
        private void UpdatePhase()
        {
            // A ground hold sends any phase to OnGND and opens the 7-second CutOff window.
            if (Owner.OwnAircraft.HoldsFor(GroundHoldThreshold))
            {
                if (Phase() != IxveRia.Phase.OnGND)
                {
                    this.AddReason(DescribeOnGround());
                    cutOffStart = DateTime.Now;
                    Owner.SetStatusText(Phrases.Strings.HK());
                    SetPhase(IxveRia.Phase.OnGND);
                    return;
                }
            }
            else
            {
                if (IxveRia.Phase.Enroute != Phase() && HeightAboveGround() > EnrouteHeight)
                {
                    this.AddReason(DescribeHeight());
                    if (Phase() == IxveRia.Phase.Departure)
                    {
                        Owner.SetStatusText(Phrases.Strings.Hk());
                    }
                    SetPhase(IxveRia.Phase.Enroute);
                    return;
                }
                if (Phase() == IxveRia.Phase.OnGND && !Owner.OwnAircraft.IsOnGround())
                {
                    this.AddReason(DescribeOnGround());
                    SetPhase(IxveRia.Phase.TakeOff);
                    cutOffStart = null;
                    return;
                }
                if (IxveRia.Phase.TakeOff == Phase() && HeightAboveGround() > DepartureHeight)
                {
                    this.AddReason(DescribeHeight());
                    SetPhase(IxveRia.Phase.Departure);
                    return;
                }
                // These two back-steps let Departure fall back to TakeOff, and Landing climb back
                // to Approach, across the 20 m line.
                if (IxveRia.Phase.Departure == Phase() && HeightAboveGround() < DepartureHeight)
                {
                    this.AddReason(DescribeHeight());
                    SetPhase(IxveRia.Phase.TakeOff);
                    return;
                }
                if (IxveRia.Phase.Enroute == Phase() && HeightAboveGround() < EnrouteHeight)
                {
                    this.AddReason(DescribeHeight());
                    SetPhase(IxveRia.Phase.Approach);
                    return;
                }
                if (IxveRia.Phase.Approach == Phase() && HeightAboveGround() < DepartureHeight)
                {
                    this.AddReason(DescribeHeight());
                    SetPhase(IxveRia.Phase.Landing);
                    return;
                }
                if (IxveRia.Phase.Landing == Phase() && HeightAboveGround() > DepartureHeight)
                {
                    this.AddReason(DescribeHeight());
                    SetPhase(IxveRia.Phase.Approach);
                }
            }
        }
        #endregion

        #region Methods - Animation
        /// <summary>
        /// The first matching rule wins: crouching near the ground, then wave-off, then landing
        /// guidance, then a default for each phase. When LicenseValid is false, only Generic, Idle
        /// and FaceMe are chosen.
        /// </summary>
        private void UpdateAnimation()
        {
            if (Owner.LicenseValid)
            {
                if (this.IsNearGround(Phase()) && this.DistanceToAircraft() < CrouchDistance && HeightAboveGround() < 3.0)
                {
                    this.AddReason(DescribeAircraftDistance());
                    this.AddReason(DescribeHeight());
                    CurrentAnimation = IxveRia.Animation.Crouch;
                }
                else if (this.IsLanding(Phase()) && waveOffActive)
                {
                    this.AddReason(warningText);
                    CurrentAnimation = IxveRia.Animation.WaveOff;
                }
                else if (IxveRia.Phase.Landing == Phase())
                {
                    this.AddReason(DescribeHeight());
                    this.AddReason(DescribeGroundDistance());
                    this.AddReason(DescribeApproachAngle());
                    this.AddReason(DescribeBearing());
                    // MoveBack applies while the aircraft is over 1.5 m from the host but closer
                    // to the marshaller than the GetRadiusValue() offset.
                    if (GroundDistance() > LandingDistance && this.DistanceToAircraft() < Owner.GetRadiusValue)
                    {
                        CurrentAnimation = IxveRia.Animation.MoveBack;
                    }
                    else if (HeightAboveGround() < LandingDistance && GroundDistance() < CloseDistance)
                    {
                        CurrentAnimation = IxveRia.Animation.Land;
                    }
                    else if (ApproachAngleError() < TargetApproachAngle())
                    {
                        // Tested after MoveBack and Land. When GetApproachAngleValue is 3 the
                        // target error is 2, so an elevation under 5 degrees gives MoveAhead. Only
                        // after that are sideways corrections beyond 9 degrees of RelativeBearing
                        // considered, and MoveDown is the fallback.
                        CurrentAnimation = IxveRia.Animation.MoveAhead;
                    }
                    else if (RelativeBearing() < -9.0)
                    {
                        CurrentAnimation = IxveRia.Animation.MoveRight;
                    }
                    else if (RelativeBearing() > 9.0)
                    {
                        CurrentAnimation = IxveRia.Animation.MoveLeft;
                    }
                    else
                    {
                        CurrentAnimation = IxveRia.Animation.MoveDown;
                    }
                }
                else if (Phase() == IxveRia.Phase.OnGND)
                {
                    // On the ground the order is: StartEngine while the engine is off, MoveUp
                    // above speed 0.1, CutOff within 7 s of touchdown, and Idle otherwise.
                    if (!Owner.OwnAircraft.EngineRunning)
                    {
                        this.AddReason(DescribeEngineRunning());
                        CurrentAnimation = IxveRia.Animation.StartEngine;
                    }
                    else if (Owner.OwnAircraft.Speed > 0.1)
                    {
                        this.AddReason(DescribeSpeed());
                        CurrentAnimation = IxveRia.Animation.MoveUp;
                    }
                    else if (cutOffStart.HasValue && (DateTime.Now - cutOffStart.Value).TotalSeconds < 7.0)
                    {
                        CurrentAnimation = IxveRia.Animation.CutOff;
                    }
                    else
                    {
                        this.AddReason(DescribeEngineRunning());
                        CurrentAnimation = IxveRia.Animation.Idle;
                    }
                }
                else if (IxveRia.Phase.TakeOff == Phase())
                {
                    CurrentAnimation = IxveRia.Animation.MoveUp;
                }
                else if (IxveRia.Phase.Departure == Phase())
                {
                    CurrentAnimation = IxveRia.Animation.DepartLeft;
                }
                else if (IxveRia.Phase.Enroute == Phase())
                {
                    CurrentAnimation = IxveRia.Animation.Idle;
                }
                else if (IxveRia.Phase.Approach == Phase())
                {
                    CurrentAnimation = IxveRia.Animation.FaceMe;
                }
                CurrentAnimation = (IxveRia.Animation)((uint)CurrentAnimation * Owner.OwnAircraft.GetCounter());
                return;
            }

            if (Phase() == IxveRia.Phase.OnGND)
            {
                if (Owner.OwnAircraft.Speed > 0.1)
                {
                    CurrentAnimation = IxveRia.Animation.Generic;
                    return;
                }
                CurrentAnimation = IxveRia.Animation.Idle;
                return;
            }
            else
            {
                if (IxveRia.Phase.Enroute == Phase())
                {
                    CurrentAnimation = IxveRia.Animation.Idle;
                    return;
                }
                if (IxveRia.Phase.Approach == Phase())
                {
                    CurrentAnimation = IxveRia.Animation.FaceMe;
                    return;
                }
                CurrentAnimation = IxveRia.Animation.Generic;
            }
        }
        #endregion

        #region Spot

        /// <summary>
        /// Runs before UpdatePhase in Tick, so it catches the previous tick's change into Enroute
        /// from Departure or Approach. Settings are saved once on that change, and for a Spawned
        /// placement Owner.StartPlacement is saved as well.
        /// </summary>
        private void CheckEnrouteTransition()
        {
            if (!lastPhase.HasValue)
            {
                lastPhase = Phase();
                return;
            }
            if ((IxveRia.Phase.Departure != lastPhase && IxveRia.Phase.Approach != lastPhase) || IxveRia.Phase.Enroute != Phase())
            {
                lastPhase = Phase();
                return;
            }
            Owner.SavePlacementSettings(host.Aircraft);
            if (host.Aircraft.Origin == PlacementOrigin.Spawned)
            {
                Owner.SavePlacementSettings(Owner.StartPlacement);
            }
            lastPhase = Phase();
        }

        /// <summary>
        /// The altitude check fires only when GroundDistance crosses inward past 500, 400, 300,
        /// 250, 200, 150 or 100 since the previous call. The host is raised separately from the
        /// marshaller.
        /// </summary>
        private void CorrectAltitude()
        {
            if (!OnGround)
            {
                // For example, readings of 520 and then 480 cross 500 and trigger the check.
                // Readings of 480 and then 460 cross nothing.
                if (this.lastGroundDistance > 500.0 && this.GroundDistance() <= 500.0 || (this.lastGroundDistance > 400.0 && this.GroundDistance() <= 400.0 || (this.lastGroundDistance > 300.0 && this.GroundDistance() <= 300.0 || (this.lastGroundDistance > 250.0 && this.GroundDistance() <= 250.0 || (this.lastGroundDistance > 200.0 && this.GroundDistance() <= 200.0 || (this.lastGroundDistance > 150.0 && this.GroundDistance() <= 150.0 || this.lastGroundDistance > 100.0 && this.GroundDistance() <= 100.0))))))
                {
                    // The marshaller is only ever raised here, and only when it sits more than 0.1
                    // below PlacementAltitude(). The patterns and the linked object are moved with it so
                    // they stay level.
                    if (this.Position.GetAltitude() < this.PlacementAltitude() - 0.1)
                    {
                        base.SetAltitude(this.PlacementAltitude());
                        if (this.markerPattern != null)
                        {
                            this.markerPattern.SetAltitude(this.PlacementAltitude());
                        }
                        if (this.lightPattern != null)
                        {
                            this.lightPattern.SetAltitude(this.PlacementAltitude());
                        }
                        if (this.host.Aircraft.CurrentManeuver != null)
                        {
                            this.host.Aircraft.CurrentManeuver.SetAltitude(this.PlacementAltitude());
                        }
                    }
                    if (this.host.Position.GetAltitude() < this.PlacementAltitude() - 0.1)
                    {
                        this.host.SetAltitude(this.PlacementAltitude());
                    }
                }
                this.lastGroundDistance = this.GroundDistance();
            }
        }
        #endregion

        #region Methods - Must Pad

        /// <summary>
        /// Order matters here. Caches are reset first. UpdatePhase runs before the warnings and the
        /// wave-off, and those feed UpdateAnimation. The animation state is sent before the light,
        /// marker, maneuver and model checks run.
        /// </summary>
        public void Tick()
        {
            if (!IsInitialized)
            {
                return;
            }
            if (!hasTicked)
            {
                Owner.Log(string.Format(Phrases.Strings.HL(), ObjectId), Phrases.Strings.a());
            }
            IxveRia.Animation previousAnimation = CurrentAnimation;
            reasonText = Phrases.Strings.e();
            ResetCache();
            if (hasTicked)
            {
                UpdateHeading();
                if (!OnGround)
                {
                    CorrectAltitude();
                }
                CheckEnrouteTransition();
            }
            UpdatePhase();
            // When LicenseValid is false, warningActive and waveOffActive keep their last values,
            // and those values still set the background colour.
            if (Owner.LicenseValid)
            {
                CheckApproachWarnings();
                UpdateWaveOff();
            }
            UpdateAnimation();
            UpdateRollOffset();
            SendAnimationState();
            // LightCoral during a wave-off, LemonChiffon during a warning, and the system control
            // colour otherwise.
            Owner.BackColor = (waveOffActive ? Color.LightCoral : warningActive ? Color.LemonChiffon : SystemColors.Control);
            if (CurrentAnimation != previousAnimation)
            {
                Owner.Log(Phrases.Strings.Hl() + previousAnimation.ToString() + Phrases.Strings.HM() + CurrentAnimation.ToString() + Phrases.Strings.CW() + reasonText + Phrases.Strings.C(), Phrases.Strings.a());
            }
            UpdateLight();
            UpdateMarker();
            host.Aircraft.UpdateManeuver(true);
            UpdateStatus();
            if (!hasTicked)
            {
                hasTicked = true;
            }
        }

        /// <summary>
        /// Derived from GroundDistance through ScaleBetweenRanges and then halved.
        /// </summary>
        private void UpdateRollOffset()
        {
            RollOffset = GeoMath.ScaleBetweenRanges(GroundDistance(), -500.0, 0.0, 0.0, 500.0) * 0.5;
        }

        /// <summary>
        /// Sent every Tick to the user object through the SecondaryState definition, whether or not
        /// the animation changed.
        /// </summary>
        private void SendAnimationState()
        {
            // These PlaneState fields carry animation data, not a position.
            var state = default(IxveRia.Form1.PlaneState);
            state.Latitude = 1.0;
            state.Pitch = 0.0;
            state.Longitude = 0.0;
            state.Animation = (uint)CurrentAnimation;
            state.AnimationOffset = GetAnimationOffset();
            state.StepSize = Owner.GetStepSize;
            state.PanelVisible = (Owner.IsPanelVisible ? 1u : 0u);
            state.RollOffset = RollOffset;
            Owner.Connection.SetDataOnSimObject(IxveRia.Form1.DataDefinition.SecondaryState, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, state);
        }

        private void ResetCache()
        {
            focalFactorCache = null;
            projectedPositionCache = null;
            bearingCache = null;
            relativeBearingCache = null;
            clampedBearingCache = null;
            approachAngleErrorCache = null;
            targetApproachAngleCache = null;
            minApproachAngleCache = null;
            clampedApproachAngleCache = null;
        }

        #endregion

        #region Measurements

        public double DistanceToAircraft()
        {
            return Position.DistanceTo(Owner.OwnAircraft.Position);
        }

        /// <summary>
        /// Measured from the host, whereas DistanceToAircraft measures from the marshaller itself.
        /// </summary>
        public double GroundDistance()
        {
            return HostPosition().DistanceTo(Owner.OwnAircraft.Position);
        }

        /// <summary>
        /// Cached per Tick and used by ProjectedPosition as its offset distance from the host.
        /// </summary>
        public double FocalFactor()
        {
            if (!focalFactorCache.HasValue)
            {
                // This is the cotangent of GetApproachAngleValue() degrees: 3 gives about 19.08. A value
                // of 0 gives positive infinity.
                focalFactorCache = 1.0 / Math.Tan(GeoMath.ToRadians(Owner.GetApproachAngleValue));
            }
            return focalFactorCache.Value;
        }

        private GeoPoint HostPosition()
        {
            return host.Position;
        }

        /// <summary>
        /// This is the same construction as UpdatePosition, but at FocalFactor() metres. Its
        /// altitude follows PlacementAltitude() while the host is airborne.
        /// </summary>
        public GeoPoint ProjectedPosition()
        {
            if (projectedPositionCache == null)
            {
                projectedPositionCache = new GeoPoint();
                projectedPositionCache.SetLatitude(HostPosition().GetLatitude() + this.FocalFactor() * HostPosition().DegreesPerMeterLat() * Math.Sin(GeoMath.ToRadians(this.ReciprocalHeading())));
                projectedPositionCache.SetLongitude(HostPosition().GetLongitude() + this.FocalFactor() * HostPosition().DegreesPerMeterLon() * Math.Cos(GeoMath.ToRadians(this.ReciprocalHeading())));
                projectedPositionCache.SetAltitude((!host.OnGround) ? this.PlacementAltitude() : HostPosition().GetAltitude());
            }
            return projectedPositionCache;
        }

        /// <summary>
        /// Atan2(north, east) returns a math angle, so an aircraft due north gives 90 before
        /// ToMathFromBearing converts it.
        /// </summary>
        public double BearingToAircraft()
        {
            if (!bearingCache.HasValue)
            {
                double eastOffset = Position.EastOffset(Owner.OwnAircraft.Position);
                double mathAngle = GeoMath.Normalize360(GeoMath.ToDegrees(Math.Atan2(Position.NorthOffset(Owner.OwnAircraft.Position), eastOffset)));
                bearingCache = GeoMath.ToMathFromBearing(mathAngle);
            }
            return bearingCache.Value;
        }

        /// <summary>
        /// The difference from Heading is wrapped by Normalize180. UpdateAnimation treats values
        /// beyond plus or minus 9 as off to one side.
        /// </summary>
        public double RelativeBearing()
        {
            if (!relativeBearingCache.HasValue)
            {
                relativeBearingCache = GeoMath.Normalize180(this.BearingToAircraft() - Heading);
            }
            return relativeBearingCache.Value;
        }

        /// <summary>
        /// Source of the MoveLeft and MoveRight offsets in GetAnimationOffset.
        /// </summary>
        public double ClampedBearing()
        {
            if (!clampedBearingCache.HasValue)
            {
                clampedBearingCache = GeoMath.ScaleBetweenRanges(RelativeBearing(), -20.0, -9.0, 9.0, 20.0);
            }
            return clampedBearingCache.Value;
        }

        /// <summary>
        /// Cached and shared by the warnings, the Landing animation choice, DescribeApproachAngle
        /// and ClampedApproachAngle.
        /// </summary>
        public double ApproachAngleError()
        {
            if (!approachAngleErrorCache.HasValue)
            {
                // The error is the elevation of the own aircraft seen from the projected point,
                // minus GetApproachAngleValue(). At 50 m high and 1000 m away the elevation is atan(0.05),
                // about 2.86 degrees, so with 3 the error is about -0.14.
                double distance = Owner.OwnAircraft.Position.DistanceTo(this.ProjectedPosition());
                double elevation = GeoMath.ToDegrees(Math.Atan2(this.HeightAboveGround(), distance));
                approachAngleErrorCache = elevation - Owner.GetApproachAngleValue;
            }
            return approachAngleErrorCache.Value;
        }

        public double TargetApproachAngle()
        {
            if (!targetApproachAngleCache.HasValue)
            {
                targetApproachAngleCache = -5.0;
                double minElevation = 5.0;
                // The target is -5 unless GetApproachAngleValue() is below 10, where it becomes 5 minus
                // that value. As an elevation (error plus GetApproachAngleValue()) the target is the
                // larger of GetApproachAngleValue() - 5 and 5 degrees. So 3 gives a target error of 2, and
                // 12 gives -5.
                if (this.Owner.GetApproachAngleValue - -targetApproachAngleCache.Value < minElevation)
                {
                    targetApproachAngleCache = -(this.Owner.GetApproachAngleValue - minElevation);
                }
            }
            return targetApproachAngleCache.Value;
        }

        /// <summary>
        /// CheckApproachWarnings warns when ApproachAngleError falls below this value.
        /// </summary>
        public double MinApproachAngle()
        {
            if (!minApproachAngleCache.HasValue)
            {
                minApproachAngleCache = this.TargetApproachAngle() - 5.0;
                // This floor keeps the minimum elevation at 4 degrees or more. With
                // GetApproachAngleValue() 3, the target 2 first gives -3, which is raised to 1. With 12,
                // the target -5 first gives -10, which is raised to -8.
                if (this.Owner.GetApproachAngleValue - -minApproachAngleCache.Value < 4.0)
                {
                    minApproachAngleCache = -(this.Owner.GetApproachAngleValue - 4.0);
                }
            }
            return minApproachAngleCache.Value;
        }

        /// <summary>
        /// Feeds only the MoveDown offset in GetAnimationOffset.
        /// </summary>
        public double ClampedApproachAngle()
        {
            if (!clampedApproachAngleCache.HasValue)
            {
                clampedApproachAngleCache = GeoMath.ScaleBetweenRanges(ApproachAngleError(), TargetApproachAngle(), 0.0, 0.0, 5.0);
            }
            return clampedApproachAngleCache.Value;
        }

        public double SpeedSign()
        {
            return Math.Sign(Owner.MachineName.Length);
        }

        /// <summary>
        /// Falls back to Phrases.Strings.bL() for the host id when host is null.
        /// </summary>
        public override string Describe()
        {
            return string.Format(Phrases.Strings.Hm(), ObjectId, host != null ? host.ObjectId.ToString() : Phrases.Strings.bL(), Owner.GetModelNameById(Label));
        }

        public override string DescribeSelf()
        {
            return Phrases.Strings.Gb() + Owner.GetModelNameById(Label);
        }
        #endregion

        #region Various measurements

        /// <summary>
        /// These helpers format one value each for reasons and warnings. Speeds are in knots,
        /// height in feet and vertical speed in feet per minute.
        /// </summary>
        private string DescribeGroundSpeed()
        {
            return string.Format(Phrases.Strings.HN(), GeoMath.MetersPerSecondToKnots(Owner.OwnAircraft.GroundSpeed));
        }

        private string DescribeHeight()
        {
            return string.Format(Phrases.Strings.Hn(), GeoMath.MetersToFeet(HeightAboveGround()));
        }

        private string DescribeVerticalSpeed()
        {
            return string.Format(Phrases.Strings.HO(), GeoMath.MetersPerSecondToFpm(Owner.OwnAircraft.VerticalSpeed));
        }

        private string DescribeAirspeed()
        {
            return string.Format(Phrases.Strings.Ho(), GeoMath.MetersPerSecondToKnots(Owner.OwnAircraft.Airspeed));
        }

        /// <summary>
        /// Speed is multiplied by 100 before it is formatted.
        /// </summary>
        private string DescribeSpeed()
        {
            return string.Format(Phrases.Strings.HP(), Owner.OwnAircraft.Speed * 100.0);
        }

        private string DescribeGroundDistance()
        {
            return string.Format(Phrases.Strings.Hp(), GroundDistance());
        }

        private string DescribeBearing()
        {
            return string.Format(Phrases.Strings.HQ(), RelativeBearing());
        }

        private string DescribeApproachAngle()
        {
            return string.Format(Phrases.Strings.Hq(), ApproachAngleError());
        }

        private string DescribeAircraftDistance()
        {
            return string.Format(Phrases.Strings.HR(), this.Position.DistanceTo(this.Owner.OwnAircraft.Position));
        }

        private string DescribeEngineRunning()
        {
            return string.Format(Phrases.Strings.Hr(), this.Owner.OwnAircraft.EngineRunning);
        }

        private string DescribeOnGround()
        {
            return string.Format(Phrases.Strings.HS(), this.Owner.OwnAircraft.IsOnGround());
        }

        #endregion
    }
}
