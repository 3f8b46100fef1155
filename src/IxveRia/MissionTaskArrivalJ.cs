/*
 * From its starting state, an arrival task completes and finishes on the first Update where the
 * aircraft is within the environment distance under the key from Phrases.Strings.GL(); no dialog
 * is shown.
 */
namespace IxveRia
{
    public class MissionTaskArrivalJ : MissionTaskJ
    {
        public override void InitTaskDynamic()
        {
            base.InitTaskDynamic();
            State = Phrases.Strings.Gk();
        }

        public override void WriteToLog()
        {
            base.WriteToLog();
        }

        public override void Update()
        {
            base.Update();

            if (Phrases.Strings.Gk() == State && HeliDistToWaypoint_NM <= GetEnvNumber(Phrases.Strings.GL()))
            {
                // Task is completed immediately
                IsCompleted = true;
                IsFinished = true;
                State = Phrases.Strings.Gl();
            }
        }
    }
}
