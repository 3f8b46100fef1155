/*
 * From its starting state, an overfly task shows its dialog, then completes and finishes on the
 * first Update within the environment distance under Phrases.Strings.GL(), or at once when the
 * waypoint is invisible. WriteToLog logs the same dialog.
 */
namespace IxveRia
{
    public class MissionTaskOverflyJ : MissionTaskJ
    {
        public override void InitTaskDynamic()
        {
            base.InitTaskDynamic();
            State = Phrases.Strings.Gk();
        }

        public override void WriteToLog()
        {
            base.WriteToLog();

            GetDialogByID(Phrases.Strings.fb()).LogDialog();
        }

        public override void Update()
        {
            base.Update();

            if (Phrases.Strings.Gk() == State && (HeliDistToWaypoint_NM <= GetEnvNumber(Phrases.Strings.GL()) || !Waypoint.IsVisible))
            {
                GetDialogByID(Phrases.Strings.fb()).Show();
                IsCompleted = true;
                IsFinished = true;
                State = Phrases.Strings.Gl();
            }
        }
    }
}
