/*
 * Runs a takeoff task as a string-keyed state machine that advances once per Update call, starting
 * from the state InitTaskDynamic sets. The first Update shows the patient-pickup and first-task
 * dialogs where they apply and voices the matching lines. The task then waits until the own
 * aircraft leaves the ground, records the Zulu minute of takeoff on the mission runner and marks
 * itself completed. It reports finished only after the aircraft is farther from the waypoint than
 * an environment-set distance. WriteToLog logs every dialog the task can show.
 */
using Core;
using App.SimObjects;
using Phrases;

namespace IxveRia
{
    public class MissionTaskTakeoffJ : MissionTaskJ
    {
        public bool HasPatientPickup { get; set; } = false;

        public override void InitTaskDynamic() 
        {
            base.InitTaskDynamic();
            // Update's first branch runs only for this value; any other start state skips the
            // opening dialogs.
            State = Strings.En();
        }

        public override void WriteToLog()
        {
            base.WriteToLog();
            Form.Log(string.Format(Strings.Gz(),HasPatientPickup), Strings.a());

            if(HasPatientPickup)
            {
                GetDialogByID(Strings.gA()).LogDialog();
                // Logging a pickup task also marks the patient on board in the mission runner;
                // Update shows the pickup dialog but does not set this flag.
                Form.MissionRunner.PatientOnBoard = true;
            }

            if(IsFirstTask)
            {
                GetDialogByID(Strings.ga()).LogDialog();
            }

            if(RadioType.Uncontrolled == Waypoint.RadioType)
            {
                GetDialogByID(Strings.gB()).LogDialog();
            }


            GetDialogByID(Strings.gb()).LogDialog();
            GetDialogByID(Strings.gC()).LogDialog();
        }


        public override void Update()
        {
            base.Update();

            if(Strings.En() == State)
            {
                if (HasPatientPickup)
                {
                    GetDialogByID(Strings.gA()).Show();
                    PlayLine(Strings.gc());
                }

                if (IsFirstTask)
                {
                    GetDialogByID(Strings.ga()).Show();
                }

                if (RadioType.Uncontrolled == Waypoint.RadioType)
                {
                    PlayLine(Strings.gD());
                }

                // The opening branch therefore runs once, because the next Update is already in
                // the waiting branch.
                State = Strings.gd();
            }
            else if(Strings.gd() == State)
            {
                // When OwnAircraft is no longer on the ground, the takeoff minute is recorded
                // and the task completes, but it only finishes after leaving the site.
                if(!Form.OwnAircraft.IsOnGround())
                {
                    PlayLine(Strings.gE());
                    Form.MissionRunner.TakeoffMinute = Form.OwnAircraft.ZuluMinute();

                    GetDialogByID(Strings.gb()).Show();

                    IsCompleted = true;
                    State = Strings.Fz();
                }
                else if(Form.MissionRunner.IsDialogDismissed(Strings.ge()))
                {
                    PlayLine(Strings.gE());
                    GetDialogByID(Strings.gB()).Show();
                    // The acknowledged dialog is taken down, so this branch runs once for each
                    // acknowledgement while the task goes on waiting for takeoff.
                    Form.MissionRunner.HideDialog(Strings.ge());
                    State = Strings.gd();
                }

            }
            else if(Strings.Fz() == State)
            {
                // Leave site far enough
                if (HeliDistToWaypoint_NM > GetEnvNumber(Strings.gF()))
                {
                    GetDialogByID(Strings.gC()).Show();
                    State = Strings.gf();
                }
            }
            else if(Strings.gf() == State)
            {
                // Finishing takes one more Update after the departure dialog has been shown.
                IsFinished = true;
                State = Strings.Gl();
            }
        }

    }
}
