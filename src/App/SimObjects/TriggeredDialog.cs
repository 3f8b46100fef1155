using Core;
using Phrases;
using IxveRia;

namespace App.SimObjects
{
    /// <summary>
    /// Dialog that shows itself the first time its trigger fires. HasFired blocks any repeat until
    /// Reset clears it.
    /// </summary>
    public class TriggeredDialog : DialogPresenter
    {
        public MissionDialogTriggerJ Trigger;
        public bool HasFired;

        public TriggeredDialog(string id, MissionDialogTriggerJ trigger, string[] lines, MissionDefJ missionDef) : base(id, lines, missionDef)
        {
            Trigger = trigger;
            // The trigger keeps a back reference to this dialog.
            Trigger.SetDialog(this);
        }

        public void Reset() => HasFired = false;

        public override void LogDialog()
        {
            base.LogDialog();
            Trigger.WriteToLog();
        }

        public void CheckTrigger()
        {
            if(!HasFired)
            {
                if(Trigger.Fires())
                {
                    Show();
                    HasFired = true;
                }
            }
        }
    }
}
