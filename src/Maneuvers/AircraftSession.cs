/*
 * Runs a marshaller object placed a set radius from a host placement and drives its animations
 * from the user aircraft's flight state. UpdateFrame is the per-frame entry point: it clears the
 * nullable caches, turns the heading, corrects elevation, advances the flight phase, raises
 * warnings and wave-off, then picks an animation and writes it to the user object through
 * SimConnect. OnObjectData re-places the marshaller, guide, stop and active maneuver only when
 * radius, heading, host heading or object id changed. Guide, stop and label follow selections on
 * the owner form, each paused for 0.2 s after its Touch call.
 */
using System;
using System.Collections.Generic;
using Core;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using Strings = StringCatalog.Strings;

namespace Maneuvers
{
    public class AircraftSession : SimObject
    {
        /// <summary>
        /// Recomputed each frame by UpdateLateralOffset and sent with the animation data; 100 holds
        /// only until the first UpdateFrame after initialization.
        /// </summary>
        public double LateralOffset = 100.0;
        public DataRequest Host;
        bool hasStarted;
        /// <summary>
        /// Chosen by SelectAnimation each frame and sent as the animation id; UpdateFrame compares
        /// it with its value from the start of the frame to log changes.
        /// </summary>
        public Animation CurrentAnimation = Animation.Idle;
        /// <summary>
        /// Snapshot of the inputs the marshaller was last placed with; OnObjectData compares all
        /// four by exact equality and skips re-placement when none changed.
        /// </summary>
        private double lastRadius;
        private double lastHeading;
        private double lastHostHeading;
        private uint lastObjectId;
        public Phase PhaseState = Phase.OnGND;
        /// <summary>
        /// Heading that UpdateHeading turns toward; on the ground it keeps its last value on frames
        /// where owner.FlightModel.a(0.0) is false.
        /// </summary>
        double targetHeading;
        public double Heading;
        /// <summary>
        /// Stays false until the first UpdateHeading that is not heading-locked, which snaps
        /// Heading straight to targetHeading instead of turning.
        /// </summary>
        bool headingInitialized;
        /// <summary>
        /// Time of the previous turning step; null while turning is not allowed, so the first
        /// turning frame only records the time and moves nothing.
        /// </summary>
        DateTime? lastHeadingUpdate;
        /// <summary>
        /// Set when the phase drops to OnGND and cleared on the move to TakeOff; SelectAnimation
        /// shows CutOff for the first 7 seconds after it.
        /// </summary>
        DateTime? groundedAt;
        /// <summary>
        /// Start of the current unbroken warning; UpdateWaveOff begins a wave-off once it is older
        /// than waveOffDelaySeconds.
        /// </summary>
        DateTime? warningSince;
        double waveOffDelaySeconds = 2.0;
        /// <summary>
        /// isWavingOff latches: once set it stays on, even after the warning clears, until
        /// validation is lost or the phase leaves Landing.
        /// </summary>
        bool hasWarning, isWavingOff = false;
        /// <summary>
        /// Distance to the host at the previous airborne AdjustElevation call; because it starts at
        /// 0, the first call can never detect a crossing.
        /// </summary>
        private double lastDistance;
        /// <summary>
        /// Phase seen by the previous CheckPhaseTransition; null only before its first call.
        /// </summary>
        Phase? previousPhase;
        /// <summary>
        /// Reset to Strings.d() at the start of each frame and filled by AppendDetails; it is
        /// logged only when the animation changes.
        /// </summary>
        string statusDetails;
        string warningText;
        DateTime? guideTouchedAt;
        DateTime? stopTouchedAt, statusTouchedAt;
        /// <summary>
        /// Per-frame memo values for the geometric getters; null means not yet computed this frame,
        /// and ClearCaches resets every one of them.
        /// </summary>
        double? distanceCache, cotangentCache, bearingCache, clampedBearingCache, approachAngleCache, lowerLimitCache, upperLimitCache, offsetFactorCache;
        PlanarPosition aimPointCache;
        /// <summary>
        /// Heading takes the form's locked value when heading lock is on; otherwise it stays 0
        /// until UpdateHeading sets it.
        /// </summary>
        public AircraftSession(DataRequest request, Form1 form) : base(request.Placement.Name, request.Placement.Position.Clone(), request.Placement.IsOnGround, form)
        {
            Host = request;
            request.Placement.IsVisible = true;
            if (form.HeadingLocked)
                Heading = form.HeadingValue;
            SetPhase(Phase.OnGND);
            new SimpleRequest(this);
        }
        public double PlacementAltitude()
        {
            return Host.Placement.Position.Altitude;
        }
        
        /// <summary>
        /// After the base apply, the marshaller is placed around the host again and the
        /// per-visual-frame location request is issued.
        /// </summary>
        public override void Apply(RequestBase request)
        {
            base.Apply(request);
            UpdatePositionEstimate();
            RequestLocationData();
        }

        /// <summary>
        /// Pattern for owner.SelectedMarker; null when the selection equals Strings.Q() or
        /// PatternBase.CanStart rejects it.
        /// </summary>
        Core.PatternBase guide;
        void UpdateGuide()
        {
            // Debounce: for 0.2 s after TouchGuideTimestamp the selection is not applied; the
            // first check after that clears the stamp and proceeds.
            if (guideTouchedAt != null)
            {
                if ((DateTime.Now - guideTouchedAt.Value).TotalSeconds > .2)
                    guideTouchedAt = null;
                else
                    return;
            }
            string kind = owner.SelectedMarker;
            bool canStart = Core.PatternBase.CanStart(kind, owner);
            // Rebuilds only on a change. An existing guide is stopped when its Identifier differs
            // from the selection or it can no longer start, and a new one is created only for a
            // startable kind other than Strings.Q(), so a changed selection that cannot start
            // leaves no guide.
            if ((guide != null && (guide.Identifier != kind || !canStart)) || (guide == null && Strings.Q() != kind && canStart))
            {
                if (guide != null)
                    RemoveGuide();
                if (Strings.Q() != kind && canStart)
                    guide = Core.PatternBase.Create(kind, this);
            }
        }
        public void TouchGuideTimestamp()
        {
            guideTouchedAt = DateTime.Now;
        }
        void RemoveGuide()
        {
            if (guide != null)
            {
                guide.Stop();
                guide = null;
            }
        }
        /// <summary>
        /// Same debounce and rebuild rules as UpdateGuide, applied to owner.SelectedLight with
        /// Core.SimplePattern.
        /// </summary>
        private void UpdateStop()
        {
            if (stopTouchedAt != null)
            {
                if ((DateTime.Now - stopTouchedAt.Value).TotalSeconds > .2)
                    stopTouchedAt = null;
                else
                    return;
            }
            string kind = owner.SelectedLight;
            bool canStart = Core.SimplePattern.CanStart(kind, owner);
            if ((stop != null && (stop.Identifier != kind || !canStart)) || (stop == null && Strings.Q() != kind && canStart))
            {
                if (stop != null)
                    RemoveStop();
                if (Strings.Q() != kind && canStart)
                    stop = Core.SimplePattern.Create(kind, this);
            }
        }
        public void TouchStopTimestamp()
        {
            stopTouchedAt = DateTime.Now;
        }
        void RemoveStop()
        {
            if (stop != null)
            {
                stop.Stop();
                stop = null;
            }
        }
        Core.SimplePattern stop;
        /// <summary>
        /// Stops both patterns and a Marshaller-kind active maneuver before the base resync; with
        /// the fields now null, UpdateGuide and UpdateStop create the patterns again on a later
        /// frame if the selections still allow it.
        /// </summary>
        public override void Resync()
        {
            Host.Resync();
            if (guide != null)
                RemoveGuide();
            if (stop != null)
                RemoveStop();
            if (Host.Placement.ActiveManeuver != null && Host.Placement.ActiveManeuver.Kind == ToggleState.Marshaller)
                Host.Placement.StopManeuver();
            base.Resync();
        }
        /// <summary>
        /// Asks SimConnect for LocationDefinition data on this object every visual frame, tagged
        /// with DataRequestId.
        /// </summary>
        private void RequestLocationData()
        {
            owner.Connection.RequestDataOnSimObject((Form1.RequestId)DataRequestId, Form1.DataDefinitionId.LocationDefinition, ObjectId, SIMCONNECT_PERIOD.VISUAL_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
        }
        public override void OnObjectData(SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            base.OnObjectData(data);
            // dwData[0] must hold a Form1.PositionData; any other type makes the cast throw.
            Form1.PositionData positionData = (Form1.PositionData)data.dwData[0];
            Position.Latitude(positionData.Latitude);
            Position.Longitude(positionData.Longitude);
            Position.Altitude(positionData.Altitude);
            Position.Heading(positionData.Heading);
            // While UpdateHeading is turning, Heading differs from lastHeading on every frame, so
            // re-placement and pattern updates run on every frame until the turn ends.
            if (owner.Radius != lastRadius || Heading != lastHeading || Host.Position.Heading() != lastHostHeading || ObjectId != lastObjectId)
            {
                UpdatePositionEstimate();
                if (guide != null)
                    guide.Update();
                if (stop != null)
                    stop.Update();
                if (Host.Placement.ActiveManeuver != null)
                    Host.Placement.ActiveManeuver.Update();
            }
        }
        /// <summary>
        /// Records the inputs compared in OnObjectData first, then puts the marshaller Radius
        /// metres from the host along the offset bearing. North uses the sine and east the cosine,
        /// so the bearing is measured from east toward north.
        /// </summary>
        public void UpdatePositionEstimate()
        {
            lastRadius = owner.Radius;
            lastHeading = Heading;
            lastHostHeading = Host.Position.Heading();
            lastObjectId = ObjectId;
            Position.Latitude(GetTarget().Latitude() + owner.Radius * GetTarget().DegreesPerMeter() * Math.Sin(Units.ToRadians(GetOffsetBearing())));
            Position.Longitude(GetTarget().Longitude() + owner.Radius * GetTarget().DegreesPerLongitudeMeter() * Math.Cos(Units.ToRadians(GetOffsetBearing())));
            Spawn(true);
        }
        /// <summary>
        /// Compares the marshaller-to-aircraft distance, not the host distance, against 5000.
        /// </summary>
        public bool IsFarFromTarget()
        {
            return Position.DistanceTo(owner.FlightModel.Position) > 5000.0;
        }
        /// <summary>
        /// On the ground, altitude is sent as 0 with the OnGround flag set. Airborne objects use
        /// the value from PlacementAltitude().
        /// </summary>
        public override SIMCONNECT_DATA_INITPOSITION BuildInitPosition()
        {
            return new SIMCONNECT_DATA_INITPOSITION()
            {
                Latitude = Position.Latitude(),
                Longitude = Position.Longitude(),
                Altitude = (isOnGround ? 0.0 : Units.MetersToFeet(PlacementAltitude())),
                Pitch = 0.0,
                Bank = 0.0,
                Heading = Units.NormalizeDegrees(Heading),
                OnGround = (uint)(isOnGround ? 1 : 0),
                Airspeed = 0
            };
        }
        /// <summary>
        /// Logs the old and new label with the object id before replacing it.
        /// </summary>
        void SetLabel(string newLabel)
        {
            owner.Log(string.Format(Strings.Dh(), ObjectId, label, newLabel), Strings.a(), false);
            label = newLabel;
            new RequestBase(this);
        }
        public void TouchStatusTimestamp()
        {
            statusTouchedAt = DateTime.Now;
        }
        /// <summary>
        /// Keeps label equal to owner.SelectedModel: after the 0.2 s debounce from
        /// TouchStatusTimestamp, SetLabel runs only when the two differ.
        /// </summary>
        public void RefreshStatusText()
        {
            if (statusTouchedAt != null)
            {
                if ((DateTime.Now - statusTouchedAt.Value).TotalSeconds > .2)
                    statusTouchedAt = null;
                else
                {
                    return;
                }
            }
            string nextTag = owner.SelectedModel;
            if (label != nextTag)
            {
                SetLabel(nextTag);
            }
        }
        
        private double GetHeadingAngle()
        {
            return Units.ToBearingFromMath(Heading);
        }
        
        /// <summary>
        /// Units.Reciprocal of Heading taken as a bearing. UpdatePositionEstimate and GetAimPoint
        /// both feed it to sine and cosine, so the marshaller and the aim point lie on the same ray
        /// from the host, at Radius and at CotangentOfPitch() respectively.
        /// </summary>
        private double GetOffsetBearing()
        {
            return Units.Reciprocal(GetHeadingAngle());
        }
        
        /// <summary>
        /// Aircraft altitude minus host altitude, times GetDirectionSign(); the phase thresholds of
        /// 40, 20, 3 and 1.5 and FormatHeight's feet conversion treat it as metres.
        /// </summary>
        public double HeightAboveRunway()
        {
            return (owner.FlightModel.Position.Altitude() - GetTarget().Altitude()) * GetDirectionSign();
        }
        
        /// <summary>
        /// Only MoveDown, MoveRight and MoveLeft scale with ActivityFactor(); every other animation
        /// sends a fixed 100. With an offset factor of 0, MoveDown gives 50 times that factor.
        /// </summary>
        public double GetAnimationOffset()
        {
            double multiply = ActivityFactor();
            switch (CurrentAnimation)
            {
                case Animation.MoveDown:
                    return (GetOffsetFactor() + 100.0) / 2.0 * multiply;
                case Animation.MoveRight:
                    return (-GetClampedBearing()) * multiply;
                case Animation.MoveLeft:
                    return GetClampedBearing() * multiply;
                default:
                    return 100.0;
            }
        }
        public bool IsAnimating()
        {
            return Animation.Idle != CurrentAnimation;
        }
        
        /// <summary>
        /// Only Approach and Landing can raise a warning, and the first matching check wins, so
        /// warningText names a single cause. The first threshold grows with height: at 200 ft,
        /// deltaTrackDegrees must exceed 200/10 + 15 = 35.
        /// </summary>
        void UpdateWarning()
        {
            bool hadWarning = hasWarning;
            if ((IsArriving(CurrentPhase())))
            {
                FlightModel fl = owner.FlightModel;
                double verticalSpeed = Units.MetersPerSecondToFpm(fl.b);
                double deltaTrackDegrees = Units.MetersPerSecondToKnots(fl.B);
                double deltaForward = Units.MetersPerSecondToKnots(fl.C);
                double heightMinusElevation = Units.MetersToFeet(HeightAboveRunway());
                if (deltaTrackDegrees > heightMinusElevation / 10.0 + 15.0)
                {
                    warningText = Strings.DI() + FormatTrack() + Strings.Di() + FormatHeight();
                    hasWarning = true;
                }
                else if (GetApproachAngle() < GetUpperLimit())
                {
                    warningText = Strings.DJ() + FormatApproachAngle();
                    hasWarning = true;
                }
                else if (verticalSpeed < -1000.0)
                {
                    // A descent beyond 1000 fpm warns at any speed; the next branch catches 500 to
                    // 1000 fpm only when deltaForward is under 30 knots.
                    warningText = Strings.DI() + FormatDescentRate();
                    hasWarning = true;
                }
                else if (deltaForward < 30.0 && verticalSpeed < -500.0)
                {
                    warningText = Strings.DI() + FormatDescentRate() + Strings.Di() + FormatForward();
                    hasWarning = true;
                }
                else
                {
                    warningText = Strings.d();
                    hasWarning = false;
                }
            }
            else
            {
                warningText = Strings.d();
                hasWarning = false;
            }
            // The timestamp is reset whenever the warning clears, so the wave-off delay counts
            // only an unbroken warning.
            if (hasWarning && warningSince == null)
                warningSince = DateTime.Now;
            else if (!hasWarning && warningSince != null)
                warningSince = null;
            // While waving off, UpdateWaveOff owns the status text; otherwise a warning is shown
            // on every frame and cleared once, on the frame it ends.
            if (!isWavingOff)
            {
                if (hasWarning)
                    owner.SetStatusText(Strings.Dj() + warningText);
                if (hadWarning && !hasWarning)
                    owner.SetStatusText(Strings.d());
            }
        }
        /// <summary>
        /// Separates entries with Strings.DK(); while statusDetails still equals Strings.d(), the
        /// new text replaces it instead.
        /// </summary>
        void AppendDetails(string text)
        {
            if (Strings.d() != statusDetails)
                statusDetails += Strings.DK() + text;
            else
                statusDetails = text;
        }
        bool IsLanding(Phase phase)
        {
            return Phase.Landing == phase;
        }
        bool IsNearGround(Phase phase)
        {
            return Phase.TakeOff == phase || Phase.Landing == phase || phase == Phase.OnGND;
        }
        bool IsArriving(Phase phase)
        {
            return Phase.Approach == phase || Phase.Landing == phase;
        }
        /// <summary>
        /// Heading lock overrides everything and also skips initialization. Otherwise the target is
        /// the opposite of the aircraft heading on the ground, or the opposite of fl.ks when
        /// airborne.
        /// </summary>
        void UpdateHeading()
        {
            if (owner.HeadingLocked)
            {
                Heading = owner.HeadingValue;
                return;
            }
            FlightModel fl = owner.FlightModel;
            if (CurrentPhase() == Phase.OnGND)
            {
                if (owner.FlightModel.a(0.0))
                    targetHeading = Units.NormalizeDegrees(fl.Position.Heading() + 180.0);
            }
            else
                targetHeading = Units.NormalizeDegrees(fl.ks + 180.0);
            DateTime timeNow = DateTime.Now;
            if (headingInitialized == false)
            {
                Heading = targetHeading;
                headingInitialized = true;
                return;
            }
            // Turning happens only on the ground when owner.FlightModel.a(15.0) holds, or en route
            // with guidance off or the aircraft beyond 3000 from the host; in every other case
            // Heading stays put and the step clock resets.
            if (((CurrentPhase() == Phase.OnGND && owner.FlightModel.a(15.0)) || (Phase.Enroute == CurrentPhase() && (!owner.IsGuidanceEnabled || DistanceToTarget() > 3000.0))))
            {
                if (lastHeadingUpdate == null)
                {
                    lastHeadingUpdate = timeNow;
                }                
                else
                {
                    double elapsedTime = (timeNow - lastHeadingUpdate.Value).TotalSeconds;                    
                    lastHeadingUpdate = timeNow;
                    // The turn rate is 20% of the remaining angle per second, with a floor of 10
                    // degrees per second: 90 degrees off turns at 18 per second, and 30 degrees
                    // off at 10 instead of 6. Math.Sign(0) is 0, so an exact match adds nothing.
                    double deltaAngle = Units.Normalize180(targetHeading - Heading);
                    double deltaMul = deltaAngle * 0.2;
                    if (Math.Abs(deltaMul) < 10.0)
                        deltaMul = 10.0 * Math.Sign(deltaMul);
                    double deltaToApply = deltaMul * elapsedTime;
                    // A step that would pass the target snaps to it instead, so the 10 degree
                    // floor cannot carry Heading beyond the target.
                    if (Math.Abs(deltaToApply) > Math.Abs(deltaAngle))
                    {
                        Heading = targetHeading;
                        return;
                    }
                    Heading = Units.NormalizeDegrees(Heading + deltaToApply);
                }
            }
            else
                lastHeadingUpdate = null;
        }
        /// <summary>
        /// A wave-off starts only when validated, landing, more than 5 from the host, and warning
        /// continuously for over waveOffDelaySeconds (2 s). After that it ignores the warning and
        /// ends only when validation is lost or the phase leaves Landing.
        /// </summary>
        void UpdateWaveOff()
        {
            if (!isWavingOff && owner.IsValidated && IsLanding(CurrentPhase()) && DistanceToTarget() > 5.0 && hasWarning && warningSince != null)
            {
                if ((DateTime.Now - warningSince.Value).TotalSeconds > waveOffDelaySeconds)
                {
                    isWavingOff = true;
                    owner.SetStatusText(Strings.Dk() + warningText);
                    return;
                }
            }
            if (isWavingOff)
            {
                if (!owner.IsValidated || !IsLanding(CurrentPhase()))
                {
                    isWavingOff = false;
                    owner.SetStatusText(Strings.d());
                }
            }
        }
        
        public double ActivityFactor()
        {
            return Strings.d() == owner.ExpectedHash ? 0 : 1;
        }
        
        public Phase CurrentPhase()
        {
            return PhaseState;
        }
        
        public void SetPhase(Phase phase)
        {
            PhaseState = phase;
        }
        
        /// <summary>
        /// Lists the current phase, plus one paired phase for TakeOff, Departure, Approach and
        /// Landing; a value outside the switch gives an empty list.
        /// </summary>
        public List<Phase> GetNextPhases()
        {
            switch (PhaseState)
            {
                case Phase.OnGND:
                    return new List<Phase> { Phase.OnGND };
                case Phase.TakeOff:
                    return new List<Phase> { Phase.TakeOff, Phase.Landing };
                case Phase.Departure:
                    return new List<Phase> { Phase.Departure, Phase.Approach };
                case Phase.Enroute:
                    return new List<Phase> { Phase.Enroute };
                case Phase.Approach:
                    return new List<Phase> { Phase.Approach, Phase.Departure };
                case Phase.Landing:
                    return new List<Phase> { Phase.Landing, Phase.TakeOff };
                default:
                    return new List<Phase> { };
            }
        }
        /// <summary>
        /// On the ground, any phase drops to OnGND. Airborne, at most one step is taken per frame
        /// and the first matching branch wins, so climbing above 40 from any phase but Enroute
        /// jumps straight to Enroute. TakeOff and Departure swap at 20, Enroute falls to Approach
        /// below 40, and Approach and Landing swap at 20.
        /// </summary>
        void UpdatePhase()
        {
            if (owner.FlightModel.A(1.0))
            {
                if (CurrentPhase() != Phase.OnGND)
                {
                    AppendDetails(FormatGroundState());
                    groundedAt = DateTime.Now;
                    owner.SetStatusText(Strings.DL());
                    SetPhase(Phase.OnGND);
                }
            }
            else
            {
                if (Phase.Enroute != CurrentPhase() && HeightAboveRunway() > 40.0)
                {
                    AppendDetails(FormatHeight());
                    if (CurrentPhase() == Phase.Departure)
                        owner.SetStatusText(Strings.Dl());
                    SetPhase(Phase.Enroute);
                }
                else if (CurrentPhase() == Phase.OnGND && !owner.FlightModel.A())
                {
                    AppendDetails(FormatGroundState());
                    SetPhase(Phase.TakeOff);
                    groundedAt = null;
                }
                else if (Phase.TakeOff == CurrentPhase() && HeightAboveRunway() > 20.0)
                {
                    AppendDetails(FormatHeight());
                    SetPhase(Phase.Departure);
                }
                else if (Phase.Departure == CurrentPhase() && HeightAboveRunway() < 20.0)
                {
                    AppendDetails(FormatHeight());
                    SetPhase(Phase.TakeOff);
                }                
                else if (Phase.Enroute == CurrentPhase() && HeightAboveRunway() < 40.0)
                {
                    AppendDetails(FormatHeight());
                    SetPhase(Phase.Approach);
                }                
                else if (Phase.Approach == CurrentPhase() && HeightAboveRunway() < 20.0)
                {
                    AppendDetails(FormatHeight());
                    SetPhase(Phase.Landing);
                }
                else if (Phase.Landing == CurrentPhase() && HeightAboveRunway() > 20.0)
                {
                    AppendDetails(FormatHeight());
                    SetPhase(Phase.Approach);
                }
            }
        }
        /// <summary>
        /// Validated sessions pick a detailed animation per phase, and each branch records the
        /// readings behind its choice in statusDetails; unvalidated sessions fall back to Generic,
        /// Idle or FaceMe.
        /// </summary>
        void SelectAnimation()
        {
            if (owner.Validated)
            {
                // Crouch takes priority over every phase-specific choice once the aircraft is
                // within 5 of the marshaller and under 3 above the host.
                if (IsNearGround(CurrentPhase()) && ClearanceOffset() < 5.0 && HeightAboveRunway() < 3.0)
                {
                    AppendDetails(FormatClearance());
                    AppendDetails(FormatHeight());
                    CurrentAnimation = Animation.Crouch;
                }
                else if (IsLanding(CurrentPhase()) && isWavingOff)
                {
                    AppendDetails(warningText);
                    CurrentAnimation = Animation.WaveOff;
                }
                else if (Phase.Landing == CurrentPhase())
                {
                    AppendDetails(FormatHeight());
                    AppendDetails(FormatDistance());
                    AppendDetails(FormatApproachAngle());
                    AppendDetails(FormatBearing());
                    // Checked in order, first match wins. Closer to the marshaller than Radius
                    // while still over 1.5 from the host gives MoveBack; under 1.5 high and within
                    // 2 gives Land; below the lower angle limit gives MoveAhead; a relative
                    // bearing below -9 gives MoveRight and above 9 gives MoveLeft, so -12 gives
                    // MoveRight; otherwise MoveDown.
                    if (DistanceToTarget() > 1.5 && ClearanceOffset() < owner.Radius)
                        CurrentAnimation = Animation.MoveBack;
                    else if (HeightAboveRunway() < 1.5 && DistanceToTarget() < 2.0)
                        CurrentAnimation = Animation.Land;
                    else if (GetApproachAngle() < GetLowerLimit())
                        CurrentAnimation = Animation.MoveAhead;
                    else if (GetRelativeBearing() < -9.0)
                        CurrentAnimation = Animation.MoveRight;
                    else if (GetRelativeBearing() > 9.0)
                        CurrentAnimation = Animation.MoveLeft;
                    else
                        CurrentAnimation = Animation.MoveDown;
                }
                else if (CurrentPhase() == Phase.OnGND)
                {
                    // Engine state outranks throttle: StartEngine shows until owner.FlightModel.ku
                    // is true, and after that MoveUp shows whenever Throttle exceeds 0.1.
                    if (!owner.FlightModel.ku)
                    {
                        AppendDetails(FormatEngineState());
                        CurrentAnimation = Animation.StartEngine;
                    }
                    else if (owner.FlightModel.Throttle > 0.1)
                    {
                        AppendDetails(FormatThrottle());
                        CurrentAnimation = Animation.MoveUp;
                    }
                    else
                    {
                        // CutOff fills the first 7 seconds after touchdown; with no touchdown
                        // time, or after those 7 seconds, the animation is Idle.
                        if (groundedAt != null)
                            if ((DateTime.Now - groundedAt.Value).TotalSeconds < 7)
                            {
                                CurrentAnimation = Animation.CutOff;
                                CurrentAnimation = (Animation)(int)((uint)CurrentAnimation * owner.FlightModel.a());
                                return;
                            }
                        AppendDetails(FormatEngineState());
                        CurrentAnimation = Animation.Idle;
                    }                    
                }
                else if (Phase.TakeOff == CurrentPhase())
                    CurrentAnimation = Animation.MoveUp;
                else if (Phase.Departure == CurrentPhase())
                    CurrentAnimation = Animation.DepartLeft;
                else if (Phase.Enroute == CurrentPhase())
                    CurrentAnimation = Animation.Idle;
                else if (Phase.Approach == CurrentPhase())
                    CurrentAnimation = Animation.FaceMe;                
                CurrentAnimation = (Animation)(int)((uint)CurrentAnimation * owner.FlightModel.a());
            }
            else
            {
                if (CurrentPhase() == Phase.OnGND)
                {
                    if (owner.FlightModel.Throttle > 0.1)
                        CurrentAnimation = Animation.Generic;
                    else
                        CurrentAnimation = Animation.Idle;
                }
                else if (Phase.Enroute == CurrentPhase())
                    CurrentAnimation = Animation.Idle;
                else if (Phase.Approach == CurrentPhase())
                    CurrentAnimation = Animation.FaceMe;
                else
                    CurrentAnimation = Animation.Generic;
            }
        }
        /// <summary>
        /// Runs before UpdatePhase in UpdateFrame, so it sees a phase change made on the previous
        /// frame. A move from Departure or Approach into Enroute saves the host placement, and also
        /// saves the default placement when Host.Placement.Origin is ReadyState.Spawned.
        /// </summary>
        void CheckPhaseTransition()
        {
            
            if (!previousPhase.HasValue)
                previousPhase = CurrentPhase();
            else
            {
                if (Phase.Departure == previousPhase.Value || Phase.Approach == previousPhase.Value)
                {
                    if (Phase.Enroute == CurrentPhase())
                    {
                        owner.SavePlacement(Host.Placement);
                        if (Host.Placement.Origin == ReadyState.Spawned)
                            owner.SavePlacement(owner.DefaultPlacement);
                    }
                }
            }
            // Recorded on every call, including the first, so each comparison is against the
            // previous call.
            previousPhase = CurrentPhase();
        }
        /// <summary>
        /// Fires only on the frame the distance first crosses inward past 500, 400, 300, 250, 200,
        /// 150 or 100. It only raises the marshaller, its attachments and the host, and only when
        /// they sit more than 0.1 below the value from PlacementAltitude().
        /// </summary>
        void AdjustElevation()
        {
            if (!isOnGround)
            {
                // Example: a distance falling from 510 to 490 crosses 500 and triggers; holding at
                // 490 does not trigger again, and a rising distance never triggers.
                if (lastDistance > 500 && DistanceToTarget() <= 500 || (lastDistance > 400 && DistanceToTarget() <= 400 || (lastDistance > 300 && DistanceToTarget() <= 300 || (lastDistance > 250 && DistanceToTarget() <= 250 || (lastDistance > 200 && DistanceToTarget() <= 200 || (lastDistance > 150 && DistanceToTarget() <= 150 || (lastDistance > 100 && DistanceToTarget() <= 100)))))))
                {
                    if (Position.Altitude() < PlacementAltitude() - 0.1)
                    {
                        base.UpdatePosition(PlacementAltitude());
                        if (guide != null)
                            guide.SetAltitude(PlacementAltitude());
                        if (stop != null)
                            stop.SetAltitude(PlacementAltitude());
                        if (Host.Placement.ActiveManeuver != null)
                            Host.Placement.ActiveManeuver.SetAltitude(PlacementAltitude());
                    }
                    if (Host.Position.Altitude() < PlacementAltitude() - 0.1)
                        Host.UpdatePosition(PlacementAltitude());
                }
                // Updated on every airborne call, whether or not it triggered, so each threshold
                // fires once per inward pass.
                lastDistance = DistanceToTarget();
            }
        }
        /// <summary>
        /// Does nothing until initialized. The first frame logs a start message and skips heading,
        /// elevation and transition work, so the heading snap happens on the second frame. Caches
        /// are cleared before any getter runs, the phase is settled before warnings and wave-off
        /// read it, and the animation is chosen after them so WaveOff reflects this frame.
        /// </summary>
        public void UpdateFrame()
        {
            if (!isInitialized)
                return;
            if (!hasStarted)
                owner.Log(string.Format(Strings.DM(), ObjectId), Strings.a(), false);
            Animation animationBefore = CurrentAnimation;
            statusDetails = Strings.d();
            ClearCaches();
            if (hasStarted)
            {
                UpdateHeading();
                if (!isOnGround)
                    AdjustElevation();
                CheckPhaseTransition();
            }
            UpdatePhase();
            if (owner.Validated)
            {
                UpdateWarning();
                UpdateWaveOff();
            }
            SelectAnimation();
            UpdateLateralOffset();
            SendAnimationData();
            // Form background is coral while waving off, lemon chiffon during a warning, and the
            // default control colour otherwise.
            owner.BackColor = isWavingOff ? System.Drawing.Color.LightCoral : (hasWarning ? System.Drawing.Color.LemonChiffon : System.Drawing.SystemColors.Control);
            if (CurrentAnimation != animationBefore)
                owner.Log(Strings.Dm() + animationBefore.ToString() + Strings.DN() + CurrentAnimation.ToString() + Strings.aw() + statusDetails + Strings.C(), Strings.a(), false);
            // Patterns, maneuver and label follow the UI only after the animation is sent, each
            // under its own debounce.
            UpdateStop();
            UpdateGuide();
            Host.Placement.UpdateManeuver(true);
            RefreshStatusText();
            if (!hasStarted)
                hasStarted = true;
        }
        /// <summary>
        /// Half of DistanceToTarget() mapped through Units.ScaleBetweenRanges with the -500, 0, 0,
        /// 500 bounds.
        /// </summary>
        private void UpdateLateralOffset()
        {
            LateralOffset = Units.ScaleBetweenRanges(DistanceToTarget(), -500, 0, 0, 500) * 0.5;
        }
        /// <summary>
        /// The placement struct fields are reused as a channel: Animation carries the animation id,
        /// AnimationOffset the animation offset, StepSize the step size, DetailsVisible the details flag and
        /// LateralOffset the lateral offset. Latitude is fixed at 1.0.
        /// </summary>
        void SendAnimationData()
        {
            Form1.PlacementData data = default(Form1.PlacementData);
            data.Latitude = 1.0;
            data.Bank = 0.0;
            data.Longitude = 0.0;
            data.Animation = (uint)CurrentAnimation;
            data.AnimationOffset = GetAnimationOffset();
            data.StepSize = owner.StepSize;
            data.DetailsVisible = owner.DetailsVisible ? 1 : 0;
            data.LateralOffset = LateralOffset;
            // The data goes to the user object, not to this marshaller's ObjectId.
            owner.Connection.SetDataOnSimObject(Form1.DataDefinitionId.PlacementDefinition, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data);
        }
        /// <summary>
        /// Must run before any cached getter in a frame; a cache field left out here would carry a
        /// value over from an earlier frame.
        /// </summary>
        void ClearCaches()
        {
            distanceCache = null;
            cotangentCache = null;
            aimPointCache = null;
            bearingCache = null;
            clampedBearingCache = null;
            approachAngleCache = null;
            lowerLimitCache = null;
            upperLimitCache = null;
            offsetFactorCache = null;
        }
        /// <summary>
        /// Marshaller-to-aircraft distance, not cached; DistanceToTarget measures from the host
        /// instead.
        /// </summary>
        public double ClearanceOffset()
        {
            return Position.DistanceTo(owner.FlightModel.Position);
        }
        /// <summary>
        /// Host-to-aircraft distance, computed once per frame.
        /// </summary>
        public double DistanceToTarget()
        {
            if (distanceCache == null)
                distanceCache = GetTarget().DistanceTo(owner.FlightModel.Position);
            return distanceCache.Value;
        }
        /// <summary>
        /// Example: an ApproachAngle of 3 gives 1 / tan(3°) ≈ 19.08; an angle of 0 gives positive
        /// infinity under double division.
        /// </summary>
        public double CotangentOfPitch()
        {
            if (cotangentCache == null)
                cotangentCache = 1.0 / Math.Tan(Units.ToRadians(owner.ApproachAngle));
            return cotangentCache.Value;
        }        
        /// <summary>
        /// The host position is the reference for distance, height, marshaller placement and the
        /// aim point.
        /// </summary>
        PlanarPosition GetTarget()
        {
            return Host.Position;
        }
        
        /// <summary>
        /// The aim point lies CotangentOfPitch() metres from the host along the offset bearing. It
        /// sits at host ground altitude when the host is on the ground, otherwise at the value from
        /// PlacementAltitude().
        /// </summary>
        public PlanarPosition GetAimPoint()
        {
            if (aimPointCache == null)
            {
                aimPointCache = new PlanarPosition();
                aimPointCache.Latitude(GetTarget().Latitude() + CotangentOfPitch() * GetTarget().DegreesPerMeter() * Math.Sin(Units.ToRadians(GetOffsetBearing())));
                aimPointCache.Longitude(GetTarget().Longitude() + CotangentOfPitch() * GetTarget().DegreesPerLongitudeMeter() * Math.Cos(Units.ToRadians(GetOffsetBearing())));
                aimPointCache.Altitude(Host.isOnGround ? GetTarget().Altitude() : PlacementAltitude());
            }
            return aimPointCache;
        }
        
        /// <summary>
        /// The angle from atan2 of the north and east offsets passes through Units.NormalizeDegrees
        /// and Units.ToMathFromBearing, then Heading is subtracted and Units.Normalize180 wraps the
        /// result; SelectAnimation treats values beyond ±9 as off to one side.
        /// </summary>
        public double GetRelativeBearing()
        {
            if (bearingCache == null)
            {
                double eastMeters = Position.EastMeters(owner.FlightModel.Position);
                double bearing = Units.ToMathFromBearing(Units.NormalizeDegrees(Units.ToDegrees(Math.Atan2(Position.NorthMeters(owner.FlightModel.Position), eastMeters))));
                bearingCache = Units.Normalize180(bearing - Heading);
            }
            return bearingCache.Value;
        }
        
        /// <summary>
        /// Feeds the MoveLeft and MoveRight offsets through Units.ScaleBetweenRanges with the -20,
        /// -9, 9, 20 bounds.
        /// </summary>
        public double GetClampedBearing()
        {
            if (clampedBearingCache == null)
                clampedBearingCache = Units.ScaleBetweenRanges(GetRelativeBearing(), -20.0, -9.0, 9.0, 20.0);
            return clampedBearingCache.Value;
        }
        
        /// <summary>
        /// The elevation angle of the aircraft above the aim point, minus ApproachAngle. Zero means on
        /// the marked angle and negative means below it. With ApproachAngle 3 and an actual angle of
        /// 2, the result is -1.
        /// </summary>
        public double GetApproachAngle()
        {
            if (approachAngleCache == null)
            {
                // The vertical term is HeightAboveRunway(), measured from the host's altitude,
                // while the horizontal term is the distance to the aim point.
                double distance = owner.FlightModel.Position.DistanceTo(GetAimPoint());
                double elevationAngle = Units.ToDegrees(Math.Atan2(HeightAboveRunway(), distance));
                approachAngleCache = elevationAngle - owner.ApproachAngle;
            }
            return approachAngleCache.Value;
        }
        
        /// <summary>
        /// Stays -5 when ApproachAngle is 10 or more; below that it becomes 5 - ApproachAngle.
        /// Example: ApproachAngle 3 gives 3 - 5 = -2, which is under 5, so the limit is 2.
        /// </summary>
        public double GetLowerLimit()
        {
            if (lowerLimitCache == null)
            {
                lowerLimitCache = -5.0;
                double f = 5;
                if (owner.ApproachAngle - -lowerLimitCache.Value < f)
                    lowerLimitCache = -(owner.ApproachAngle - f);
            }
            return lowerLimitCache.Value;
        }
        
        /// <summary>
        /// Starts 5 below the lower limit before the ApproachAngle adjustment.
        /// </summary>
        public double GetUpperLimit()
        {
            if (upperLimitCache == null)
            {
                upperLimitCache = GetLowerLimit() - 5.0;
                // When ApproachAngle plus the start value is under 4, the limit becomes 4 -
                // ApproachAngle. Example: ApproachAngle 3 gives a lower limit of 2 and a start of
                // -3, and 3 - 3 = 0 is under 4, so the limit is 1; ApproachAngle 20 keeps -10.
                if (owner.ApproachAngle - -upperLimitCache.Value < 4)
                    upperLimitCache = -(owner.ApproachAngle - 4);
            }
            return upperLimitCache.Value;
        }
        
        /// <summary>
        /// Feeds the MoveDown offset: Units.ScaleBetweenRanges receives the approach angle, with
        /// GetLowerLimit(), 0, 0 and 5 as bounds.
        /// </summary>
        public double GetOffsetFactor()
        {
            if (offsetFactorCache == null)
                offsetFactorCache = Units.ScaleBetweenRanges(GetApproachAngle(), GetLowerLimit(), 0.0, 0.0, 5.0);
            return offsetFactorCache.Value;
        }
        
        public double GetDirectionSign()
        {
            return Math.Sign(owner.MachineName.Length);
        }
        
        /// <summary>
        /// The host id falls back to Strings.Q() when there is no host; the label is shown through
        /// owner.FindModelText.
        /// </summary>
        public override string Describe()
        {
            return string.Format(Strings.Dn(), ObjectId, Host != null ? Host.ObjectId.ToString() : Strings.Q(), owner.FindModelText(label));
        }
        
        public override string Summary()
        {
            return Strings.DB() + owner.FindModelText(label);
        }
        /// <summary>
        /// The Format helpers each render one reading for statusDetails or warningText, converting
        /// metres to feet and speeds to knots or fpm.
        /// </summary>
        string FormatTrack()
        {
            return string.Format(Strings.DO(), Units.MetersPerSecondToKnots(owner.FlightModel.B));
        }
        string FormatHeight()
        {
            return string.Format(Strings.Do(), Units.MetersToFeet(HeightAboveRunway()));
        }
        string FormatDescentRate()
        {
            return string.Format(Strings.DP(), Units.MetersPerSecondToFpm(owner.FlightModel.b));
        }
        string FormatForward()
        {
            return string.Format(Strings.Dp(), Units.MetersPerSecondToKnots(owner.FlightModel.C));
        }
        string FormatThrottle()
        {
            return string.Format(Strings.DQ(), owner.FlightModel.Throttle * 100.0);
        }
        string FormatDistance()
        {
            return string.Format(Strings.Dq(), DistanceToTarget());
        }
        string FormatBearing()
        {
            return string.Format(Strings.DR(), GetRelativeBearing());
        }
        string FormatApproachAngle()
        {
            return string.Format(Strings.Dr(), GetApproachAngle());
        }
        string FormatClearance()
        {
            return string.Format(Strings.DS(), Position.DistanceTo(owner.FlightModel.Position));
        }
        string FormatEngineState()
        {
            return string.Format(Strings.Ds(), owner.FlightModel.ku);
        }
        string FormatGroundState()
        {
            return string.Format(Strings.DT(), owner.FlightModel.A());
        }
    }
}
