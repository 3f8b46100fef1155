/*
 * Runs a winch rescue task as a string-keyed state machine that advances once per Update, starting
 * from the state InitTaskDynamic sets. The task approaches the waypoint through distance-triggered
 * dialogs, then steps through timed voice lines while the aircraft holds position. At each step
 * the current deviation decides whether the task proceeds, repeats guidance, pauses or falls back
 * to the stabilise state. Deviation is measured on two axes: height above ground against a band
 * between two environment altitudes, and horizontal distance from the site against an environment
 * comfort distance. The worse severity and the message of the larger factor drive Update.
 */
using Core;
using App.SimObjects;
using Phrases;
using System;


namespace IxveRia
{
    public class MissionTaskWinchRescueJ : MissionTaskJ
    {

        /// <summary>
        /// The order is significant: DevSeverity keeps the larger value, so NoTalk outranks Abort,
        /// Abort outranks Suspend, and so on down to None.
        /// </summary>
        private enum Severity
        {
            None = 0,
            Guide,
            Suspend,
            Abort,
            NoTalk
        }

        private const double VertGuideThreshold = 0.7;
        private const double VertSuspendThresold = 1.0;
        private const double VertAbortThresold = 1.5;

        private const double HorGuideThreshold = 0.5;
        private const double HorSuspendThreshold = 1.0;
        private const double HorAbortThreshold = 4.0;
        private const double HorNoTalkThreshold = 10.0;


        public override void InitTaskDynamic()
        {
            base.InitTaskDynamic();

            State = Strings.GM();
        }

        public override void CheckAndCorrectDefaultDistances()
        {
            // Example: with the previous waypoint 3 NM away and the environment arrival distance
            // at 2 NM, the value is lowered to 1.5 NM. The arrival call's distance condition then
            // cannot be met before the aircraft is halfway from the previous waypoint. A value
            // that the environment marks as modified is left unchanged.
            double MinimumDist = DistToPrevWaypoint_NM * 0.5;
            double SpecifiedDist = GetEnvNumber(Strings.Gn());

            // If specified distance is too big
            if (PrevTask != null && PlaysBeginArrival && !HasArrival &&
                SpecifiedDist > MinimumDist &&
                !Environment.IsModified(Strings.Gn()))
            {
                Form.Log(string.Format(Strings.GO(), ID, SpecifiedDist, DistToPrevWaypoint_NM, MinimumDist), Strings.a());
                // The invariant culture makes the number always use a decimal point, whatever the
                // system locale.
                Environment.Set(Strings.Gn(), MinimumDist.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
            }
        }

        public override void WriteToLog()
        {
            base.WriteToLog();

            if(PlaysBeginArrival)
                GetDialogByID(Strings.Gp()).LogDialog();

            GetDialogByID(Strings.GQ()).LogDialog();
            GetDialogByID(Strings.gG()).LogDialog();
            GetDialogByID(Strings.gg()).LogDialog();

            // The gc line is voiced through PlayLine rather than through a dialog when the task
            // completes, so a temporary presenter wraps it to get it into the log.
            new DialogPresenter(new string[] { Strings.gc() }, this).LogDialog();

            GetDialogByID(Strings.gC()).LogDialog();
        }

        /// <summary>
        /// The arrival call-out and its wait state are used only for a visible waypoint; otherwise
        /// Update goes straight to the approach dialog.
        /// </summary>
        private bool PlaysBeginArrival
        {
            get
            {
                return Waypoint.IsVisible;
            }
        }

        public override void Update()
        {
            base.Update();

            // Both deviation values are read once per Update, so every branch in this call acts on
            // the same snapshot. Each read recomputes the factors from the environment and the
            // aircraft's current position.
            Severity DevSev = DevSeverity;
            string DevMsgString = DevMsg;

            if(Strings.GM() == State)                // Waypoint just reached?
            {
                if(PlaysBeginArrival)
                {
                    // Equivalent to HasArrival or being within the environment arrival distance,
                    // which is read in nautical miles.
                    if((!HasArrival && HeliDistToWaypoint_NM < GetEnvNumber(Strings.Gn())) || HasArrival)
                    {
                        GetDialogByID(Strings.Gp()).Show();
                        PlayLine(Strings.GS());

                        State = Strings.fC();
                    }
                }
                else
                {
                    GetDialogByID(Strings.GQ()).Show();
                    State = Strings.Gs();
                }

            }
            else if(Strings.fC() == State)          // Arrival called out?
            {
                if(HeliDistToWaypoint_NM < GetEnvNumber(Strings.GT()) || Form.MissionRunner.IsDialogDismissed(Strings.Gt()))
                {
                    PlayLine(Strings.GU());

                    GetDialogByID(Strings.GQ()).Show();

                    State = Strings.Gs();
                }
            }
            else if(Strings.Gs() == State)
            {
                if(HeliDistToWaypoint_NM < GetEnvNumber(Strings.gH()))
                {
                    GetDialogByID(Strings.gG()).Show();

                    State = Strings.gh();
                }
            }
            else if(Strings.gh() == State)       // Maintaining position and stable?
            {
                // While the deviation is NoTalk the task stays silent and waits. Only a fully
                // stable reading advances it; any other severity repeats the deviation message at
                // the minimum interval of 5.
                if(Severity.NoTalk != DevSev)
                {
                    if(Severity.None == DevSev)
                    {
                        PlayLineWithMinInterval(Strings.gI(), 0);

                        State = Strings.gi();
                    }
                    else
                    {
                        PlayLineWithMinInterval(Strings.gJ() + DevMsgString + Strings.aT(), 5);
                    }
                }
            }
            else if(Strings.gi() == State)            // Maintaining position and moved off?
            {
                // On Abort, both this state and gN call ResetTotalDuration for gi and send the
                // task back to gh, where it must stabilise again before the timed lines resume.
                if(Severity.Abort == DevSev)
                {
                    PlayLineWithMinInterval(Strings.gJ() + DevMsgString + Strings.gj(), 0);
                    ResetTotalDuration(Strings.gi());

                    State = Strings.gh();
                }
                else
                {
                    if(TotalStateDurationPassed(20))
                    {
                        PlayLine(Strings.gK());
                        State = Strings.gk();
                    }
                    else if(TotalStateDurationPassed(6))
                        PlayLine(Strings.gL());
                    else if(TotalStateDurationPassed(12))
                        PlayLine(Strings.gl());
                    else if(TotalStateDurationPassed(16))
                        PlayLine(Strings.gM());
                    else if(Severity.Suspend == DevSev)
                    {
                        // Suspend pauses the task in gN until the deviation clears, which returns
                        // it to gi with the gn line, or worsens to Abort.
                        PlayLineWithMinInterval(Strings.gJ() + DevMsgString + Strings.gm(), 0);
                        State = Strings.gN();
                    }
                    else if(Severity.None != DevSev)
                    {
                        PlayLineWithMinInterval(Strings.gJ() + DevMsgString + Strings.aT(), 5);
                    }
                }
            }
            else if(Strings.gN() == State)
            {
                if(Severity.Abort == DevSev)
                {
                    PlayLineWithMinInterval(Strings.gJ() + DevMsgString + Strings.gj(), 0);
                    ResetTotalDuration(Strings.gi());

                    State = Strings.gh();
                }
                else if(Severity.None == DevSev)
                {
                    PlayLineWithMinInterval(Strings.gn(), 0);

                    State = Strings.gi();
                }
                else
                {
                    PlayLineWithMinInterval(Strings.gJ() + DevMsgString + Strings.aT(), 5);
                }
            }
            else if(Strings.gk() == State)
            {
                // Once more than 5 has passed in this state the task moves on whatever the
                // deviation; until then, deviation messages are voiced without holding it back.
                if(InStateDuration > 5)
                {
                    PlayLine(Strings.gO());

                    State = Strings.go();
                }
                else if(Severity.None != DevSev)
                {
                    PlayLineWithMinInterval(Strings.gJ() + DevMsgString + Strings.aT(), 5);
                }
            }
            else if(Strings.go() == State)
            {
                // Each branch below returns after its line, so at most one line plays per Update
                // and earlier checks take precedence over later ones.
                if(InStateDurationPassed(HorNoTalkThreshold))
                {
                    PlayLine(Strings.gP());
                    return;
                }

                if(InStateDurationPassed(20))
                {
                    PlayLine(Strings.gp());
                    return;
                }

                // After more than 30 in this state the task branches on the snapshot severity: a
                // stable reading goes straight to gq, and any other reading moves to gr to wait
                // for stability.
                if(InStateDuration > 30 && Severity.None == DevSev)
                {
                    PlayLine(Strings.gQ());

                    State = Strings.gq();

                    return;
                }

                if(InStateDuration > 30 && Severity.None != DevSev)
                {
                    PlayLine(Strings.gR());

                    State = Strings.gr();

                    return;
                }
            }
            else if(Strings.gr() == State)
            {
                // The task waits here with no time limit until the deviation is None.
                if(Severity.None == DevSev)
                {
                    PlayLineWithMinInterval(Strings.gS(), 0);

                    State = Strings.gq();
                }
                else
                {
                    PlayLineWithMinInterval(Strings.gJ() + DevMsgString + Strings.aT(), 5);
                }
            }
            else if(Strings.gq() == State)
            {
                if(InStateDuration > 5)
                {
                    PlayLine(Strings.gs());

                    State = Strings.gT();
                }
                else if(Severity.None != DevSev)
                {
                    PlayLineWithMinInterval(Strings.gJ() + DevMsgString+ Strings.aT(), 5);
                }
            }
            else if(Strings.gT() == State)
            {
                if(InStateDurationPassed(24))
                {
                    PlayLine(Strings.gt());

                    State = Strings.gU();

                    return;
                }

                if(InStateDurationPassed(6))
                {
                    PlayLine(Strings.gu());
                    return;
                }

                if(InStateDurationPassed(12))
                {
                    PlayLine(Strings.gl());
                    return;
                }

                if(InStateDurationPassed(16))
                {
                    PlayLine(Strings.gM());
                    return;
                }
            }
            else if(Strings.gU() == State)
            {
                // Completion is flagged here, but IsFinished is set only two steps later, after
                // the aircraft has moved beyond the environment gF distance from the site.
                if(InStateDuration > 5)
                {
                    GetDialogByID(Strings.gg()).Show();

                    PlayLine(Strings.gc());

                    IsCompleted = true;
                    State = Strings.gg();
                }
            }
            else if(Strings.gg() == State)
            {
                // Leave site far enough
                if (HeliDistToWaypoint_NM > GetEnvNumber(Strings.gF()))
                {
                    GetDialogByID(Strings.gC()).Show();
                    State = Strings.gf();
                }
            }
            else if (Strings.gf() == State)
            {
                IsFinished = true;
                State = Strings.Gl();
            }

        }

        
        /// <summary>
        /// Example: guidance 100 ft and suspend 200 ft give 30.48 m and 60.96 m, a middle of 45.72
        /// m and a scale of 30.48 - 45.72 = -15.24 m. At 30.48 m above ground the factor is +1, at
        /// 60.96 m it is -1 and at 45.72 m it is 0. A positive factor means the aircraft is on the
        /// guidance altitude's side of the middle. If both distances are equal the scale is zero,
        /// and the double division gives infinity or NaN.
        /// </summary>
        private double VertDevFactor
        {
            get
            {
                double GuidanceDist = Environment.GetDouble(Strings.gV());
                double SuspendDist = Environment.GetDouble(Strings.gv());


                double HeliAlt = Form.OwnAircraft.AltitudeAboveGround;
                double MiddleAlt = (GeoMath.FeetToMeters(GuidanceDist) + GeoMath.FeetToMeters(SuspendDist)) / 2.0;


                double VertDev = HeliAlt - MiddleAlt;


                // So dev es between -1 and 1 based on thresholds
                double ScaleFactor = GeoMath.FeetToMeters(GuidanceDist) - MiddleAlt;


                return VertDev / ScaleFactor;
            }
        }

        /// <summary>
        /// Divides the flat-approximation ground distance from the waypoint to the aircraft, in
        /// meters and measured at the waypoint's latitude, by the environment comfort distance.
        /// Example: 25 m with a comfort distance of 10 m gives 2.5.
        /// </summary>
        private double HorDevFactor
        {
            get
            {
                // Max comfort distance in meters
                double MaxCommfortDistMeter = Environment.GetDouble(Strings.gW());

                double HeliDistFromRescueSite_M = Waypoint.POS.DistanceTo(Form.OwnAircraft.Position);

                return HeliDistFromRescueSite_M / MaxCommfortDistMeter;
            }
        }


        /// <summary>
        /// The sign chooses the message, so the same magnitude gives one message above zero and
        /// another below. Beyond ±1.0 the suspend-level message is returned, beyond ±0.7 the
        /// guidance one, and otherwise the Strings.e() value.
        /// </summary>
        private string VertDevMsg
        {
            get
            {
                double Factor = VertDevFactor;

                if (Factor > VertSuspendThresold)
                    return Strings.gw();
                else if (Factor < -VertSuspendThresold)
                    return Strings.gX();

                else if (Factor > VertGuideThreshold)
                    return Strings.gx();
                else if (Factor < -VertGuideThreshold)
                    return Strings.gY();

                // Forget about it
                return Strings.e();
            }
        }

        /// <summary>
        /// The checks run from largest to smallest, and this getter never returns NoTalk, so the
        /// vertical axis alone cannot silence the task.
        /// </summary>
        private Severity VertSeverity
        {
            get
            {
                double Factor = VertDevFactor;

                // Abort
                if (Math.Abs(Factor) > VertAbortThresold)
                    return Severity.Abort;
                // Suspend
                else if (Math.Abs(Factor) > VertSuspendThresold)
                    return Severity.Suspend;
                // Guide
                else if (Math.Abs(Factor) > VertGuideThreshold)
                    return Severity.Guide;
                // Stable
                else
                    return Severity.None;
            }
        }

        /// <summary>
        /// Example: 2.5 exceeds twice the suspend threshold and gets gy, 1.5 gets gZ and 0.8 gets
        /// gz.
        /// </summary>
        private string HorDevMsg
        {
            get
            {
                double Factor = HorDevFactor;

                if (Factor > (HorSuspendThreshold * 2.0))
                    return Strings.gy();
                else if (Factor > HorSuspendThreshold)
                    return Strings.gZ();
                else if (Factor > HorGuideThreshold)
                    return Strings.gz();

                // Forget about it
                return Strings.e();
            }
        }

        /// <summary>
        /// Example: 2.5 is Suspend, 5 is Abort and 12 is NoTalk. Exactly 0.5 is None because every
        /// test is strictly greater.
        /// </summary>
        private Severity HorSeverity
        {
            get
            {
                double Factor = HorDevFactor;

                if (Factor > HorNoTalkThreshold)
                    return Severity.NoTalk;
                if (Factor > HorAbortThreshold)
                    return Severity.Abort;
                else if (Factor > HorSuspendThreshold)
                    return Severity.Suspend;
                else if (Factor > HorGuideThreshold)
                    return Severity.Guide;
                else
                    return Severity.None;
            }
        }

        /// <summary>
        /// The choice goes by raw factor, not by severity, and a tie goes to the horizontal
        /// message.
        /// </summary>
        private string DevMsg
        {
            get
            {
                return Math.Abs(VertDevFactor) > Math.Abs(HorDevFactor) ? VertDevMsg : HorDevMsg;
            }
        }

        private Severity DevSeverity
        {
            get
            {
                // Relies on the enum order None < Guide < Suspend < Abort < NoTalk.
                return VertSeverity > HorSeverity ? VertSeverity : HorSeverity;
            }
        }

    }
}
