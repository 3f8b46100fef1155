/*
 * Update moves the task through string states at most one step per call. GM() moves to fC() inside
 * the begin-arrival distance, or at once after an arrival task. fC() moves to GY() inside the Gx()
 * radius without a dialog. GY() and GZ() then alternate as the aircraft leaves and re-enters that
 * radius, and each of those two crossings shows its own dialog.
 */
namespace IxveRia
{
    /// <summary>
    /// Search step. After the arrival state it moves between two states as the aircraft enters and
    /// leaves the outer radius. It completes at the inner distance or when the MissionRunner
    /// check passes.
    /// </summary>
    public class MissionTaskSearchJ : MissionTaskJ
    {
        public override void InitTaskDynamic()
        {
            base.InitTaskDynamic();
            State = Phrases.Strings.GM();
        }

        public override void WriteToLog()
        {
            base.WriteToLog();

            GetDialogByID(Phrases.Strings.Gp()).LogDialog();
            GetDialogByID(Phrases.Strings.GW()).LogDialog();
            GetDialogByID(Phrases.Strings.Gw()).LogDialog();
            GetDialogByID(Phrases.Strings.GX()).LogDialog();
        }

        public override bool MakesWaypointInvisible()
        {
            return true;
        }

        public override void Update()
        {
            base.Update();

            if (Phrases.Strings.GM() == State)
            {
                if ((!HasArrival && HeliDistToWaypoint_NM < GetEnvNumber(Phrases.Strings.Gn())) || HasArrival)
                {
                    GetDialogByID(Phrases.Strings.Gp()).Show();
                    PlayLine(Phrases.Strings.GS());
                    State = Phrases.Strings.fC();
                }
            }
            else if (Phrases.Strings.fC() == State)
            {
                if (HeliDistToWaypoint_NM < GetEnvNumber(Phrases.Strings.Gx()))
                {
                    State = Phrases.Strings.GY();
                }
            }
            else if (Phrases.Strings.GY() == State)
            {
                // Completion is tested before leaving the radius, so a dismissed Gt() dialog ends
                // the search even when the aircraft is outside.
                if (HeliDistToWaypoint_NM < GetEnvNumber(Phrases.Strings.Gy()) || Form.MissionRunner.IsDialogDismissed(Phrases.Strings.Gt()))
                {
                    PlayLine(Phrases.Strings.GU());
                    GetDialogByID(Phrases.Strings.GW()).Show();
                    IsCompleted = true;
                    IsFinished = true;
                    State = Phrases.Strings.Gl();
                }
                else if (HeliDistToWaypoint_NM > GetEnvNumber(Phrases.Strings.Gx()))
                {
                    // Between the Gy() and Gx() distances nothing changes, and exactly at the Gx()
                    // distance the state also stays, because both tests are strict.
                    GetDialogByID(Phrases.Strings.Gw()).Show();
                    State = Phrases.Strings.GZ();
                }
            }
            else if (Phrases.Strings.GZ() == State)
            {
                if (HeliDistToWaypoint_NM < GetEnvNumber(Phrases.Strings.Gx()))
                {
                    GetDialogByID(Phrases.Strings.GX()).Show();
                    State = Phrases.Strings.GY();
                }
            }
        }
    }
}
