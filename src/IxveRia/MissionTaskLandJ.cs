/*
 * Landing task run as a state machine in Update. Depending on the waypoint, it shows an optional
 * pre-alert and a begin-arrival dialog on approach. It then shows further dialogs as the aircraft
 * comes closer and points at the waypoint, and it finishes once Heli.HoldsFor(1) holds within 20
 * NM. Distance thresholds come from the task environment, and CheckAndCorrectDefaultDistances can
 * shrink two of them to fit the leg from the previous waypoint. A patient dropoff adds a dialog
 * and a line, and WriteToLog clears the mission's patient flag for such a task.
 */
using System;
using System.Globalization;
using App.SimObjects;
using Core;
using Microsoft.FlightSimulator.SimConnect;

namespace IxveRia
{
    public class MissionTaskLandJ : MissionTaskJ
    {
        /// <summary>
        /// Limits the pre-alert to one play per run; InitTaskDynamic clears it.
        /// </summary>
        private bool PreAlertPlayed;

        public bool HasPatientDropoff { get; set; }

        public override void InitTaskDynamic()
        {
            base.InitTaskDynamic();

            PreAlertPlayed = false;
            State = Phrases.Strings.GM();
        }

        /// <summary>
        /// Caps the pre-alert and begin-arrival distances at 75% and 50% of the leg from the
        /// previous waypoint. This applies only when a task precedes that is no arrival task, and the
        /// key is not modified in Environment. For an 8 NM leg, a pre-alert of 10 becomes 6 and a begin-arrival
        /// of 5 becomes 4.
        /// </summary>
        public override void CheckAndCorrectDefaultDistances()
        {
            // The first task has no leg (DistToPrevWaypoint_NM is -1), so its distances stay.
            double MinDistPreAlert_NM = DistToPrevWaypoint_NM * 0.75;
            double DistPreAlert_NM = GetEnvNumber(Phrases.Strings.Gm());
            // A cap needs a preceding task, a dialog that would actually play, no arrival task
            // before this one, and Environment.IsModified false for the key. A default already
            // below the cap is never raised.
            if (PrevTask != null && PlaysPreAlert && !HasArrival && DistPreAlert_NM > MinDistPreAlert_NM && !Environment.IsModified(Phrases.Strings.Gm()))
            {
                Form.Log(string.Format(Phrases.Strings.GN(), ID, DistPreAlert_NM, DistToPrevWaypoint_NM, MinDistPreAlert_NM), Phrases.Strings.a());
                // The invariant culture writes a decimal point whatever the machine's culture,
                // e.g. 6.75 rather than 6,75.
                Environment.Set(Phrases.Strings.Gm(), MinDistPreAlert_NM.ToString(CultureInfo.InvariantCulture), false);
            }
            double MinDistBeginArrival_NM = DistToPrevWaypoint_NM * 0.5;
            double DistBeginArrival_NM = GetEnvNumber(Phrases.Strings.Gn());
            if (PrevTask != null && PlaysBeginArrival && !HasArrival && DistBeginArrival_NM > MinDistBeginArrival_NM && !Environment.IsModified(Phrases.Strings.Gn()))
            {
                Form.Log(string.Format(Phrases.Strings.GO(), ID, DistBeginArrival_NM, DistToPrevWaypoint_NM, MinDistBeginArrival_NM), Phrases.Strings.a());
                Environment.Set(Phrases.Strings.Gn(), MinDistBeginArrival_NM.ToString(CultureInfo.InvariantCulture), false);
            }
        }

        public override void WriteToLog()
        {
            base.WriteToLog();

            Form.Log(string.Format(Phrases.Strings.Go(), HasPatientDropoff), Phrases.Strings.a());
            // Logs the same dialogs that Update can show, under the same conditions.
            if (PlaysPreAlert) { GetDialogByID(Phrases.Strings.GP()).LogDialog(); }
            if (PlaysBeginArrival) { GetDialogByID(Phrases.Strings.Gp()).LogDialog(); }
            GetDialogByID(Phrases.Strings.GQ()).LogDialog();
            GetDialogByID(Phrases.Strings.Gq()).LogDialog();
            GetDialogByID(Phrases.Strings.GR()).LogDialog();
            if (HasPatientDropoff)
            {
                GetDialogByID(Phrases.Strings.Gr()).LogDialog();
                Form.MissionRunner.PatientOnBoard = false;
            }
        }

        /// <summary>
        /// True only for a visible uncontrolled leg point with a dropoff. When it is false, the
        /// begin-arrival step plays the line from GS() itself, so the two steps never both play it.
        /// </summary>
        private bool PlaysPreAlert
        {
            get
            {
                return WaypointType.LegPoint == Waypoint.WaypointType && RadioType.Uncontrolled == Waypoint.RadioType && Waypoint.IsVisible && HasPatientDropoff;
            }
        }

        private bool PlaysBeginArrival
        {
            get { return Waypoint.IsVisible; }
        }

        public override void Update()
        {
            base.Update();

            TrackedAircraft Heli = Form.OwnAircraft;

            // Checked on every Update whatever the State, so the pre-alert can fire in any state
            // until it has played.
            if (PlaysPreAlert && !PreAlertPlayed && HeliDistToWaypoint_NM < GetEnvNumber(Phrases.Strings.Gm()))
            {
                GetDialogByID(Phrases.Strings.GP()).Show();
                PlayLine(Phrases.Strings.GS());
                PreAlertPlayed = true;
            }

            // The state moves at most one step per Update, because the branches form one else-if
            // chain.
            if (Phrases.Strings.GM() == State)
            {
                if (PlaysBeginArrival)
                {
                    // After an arrival task this fires on the first Update; otherwise it fires
                    // only inside the begin-arrival distance.
                    if ((!HasArrival && HeliDistToWaypoint_NM < GetEnvNumber(Phrases.Strings.Gn())) || HasArrival)
                    {
                        GetDialogByID(Phrases.Strings.Gp()).Show();
                        if (!PlaysPreAlert)
                        {
                            PlayLine(Phrases.Strings.GS());
                        }
                        State = Phrases.Strings.fC();
                    }
                }
                else
                {
                    // An invisible waypoint skips the arrival dialogs and goes straight to the
                    // GQ() dialog and the Gs() state.
                    GetDialogByID(Phrases.Strings.GQ()).Show();
                    State = Phrases.Strings.Gs();
                }
            }
            else if (Phrases.Strings.fC() == State)
            {
                // A dismissed Gt() dialog in the MissionRunner also advances this step, even
                // outside the distance.
                if (HeliDistToWaypoint_NM < GetEnvNumber(Phrases.Strings.GT()) || Form.MissionRunner.IsDialogDismissed(Phrases.Strings.Gt()))
                {
                    PlayLine(Phrases.Strings.GU());
                    GetDialogByID(Phrases.Strings.GQ()).Show();
                    State = Phrases.Strings.Gs();
                }
            }
            else if (Phrases.Strings.Gs() == State)
            {
                // Also requires the difference between CompassBearingTo(Waypoint.POS) and GetHeading(), after
                // Normalize180, to be under 10 in magnitude.
                if (HeliDistToWaypoint_NM < GetEnvNumber(Phrases.Strings.Gu()) && Math.Abs(GeoMath.Normalize180(Heli.Position.CompassBearingTo(Waypoint.POS) - Heli.Position.GetHeading())) < 10)
                {
                    GetDialogByID(Phrases.Strings.Gq()).Show();
                    State = Phrases.Strings.GV();
                }
            }
            else if (Phrases.Strings.Gs() == State || Phrases.Strings.GV() == State)
            {
                // The 20 NM limit is fixed here rather than read from Environment, and
                // LandingMinute is taken from the aircraft's Zulu minute before the final dialogs
                // are shown.
                if (Heli.HoldsFor(1) && HeliDistToWaypoint_NM < 20)
                {
                    Form.MissionRunner.LandingMinute = Form.OwnAircraft.ZuluMinute();
                    GetDialogByID(Phrases.Strings.GR()).Show();
                    if (HasPatientDropoff)
                    {
                        GetDialogByID(Phrases.Strings.Gr()).Show();
                        PlayLine(Phrases.Strings.Gv());
                    }
                    IsCompleted = true;
                    IsFinished = true;
                    State = Phrases.Strings.Gl();
                }
            }
        }
    }
}
