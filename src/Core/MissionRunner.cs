/*
 * Drives the single running mission. Start picks the chosen mission from the active list, resets
 * its runtime state and queues its briefing; Update advances tasks and checks triggered dialogs;
 * Stop drops the mission. Progress is held in taskIndex, an index into the mission's Tasks that
 * only Start, AdvanceTask and RewindTask change. It also holds one active dialog at a time, which
 * ShowDialog, HideDialog, DismissDialog and IsDialogDismissed work with by matching its text.
 */
using IxveRia;
using App.SimObjects;

namespace Core
{
    /// <summary>
    /// interacts with the current mission
    /// o static: when a mission is parsed from the JSON
    /// - dynamic: when a mission is activated runtime
    /// </summary>
    public class MissionRunner
    {
        private Form1 form;
        public MissionRunner(Form1 form)
        {
            this.form = form;
        }

        private MissionDefJ mission;

        public bool PatientOnBoard;
        public DialogState ActiveDialog;

        public double LandingMinute, TakeoffMinute;

        /// <summary>
        /// activate a new mission: this logs the mission and initializes its dynamic state
        /// </summary>
        public void Start()
        {
            // Indexes GetActiveMissions, whose contents depend on IsPanelVisible.
            mission = form.MissionSource.GetActiveMissions()[form.SelectedMissionIndex];
            // WriteToLog runs before the dynamic reset and clears PatientOnBoard itself; the flag
            // is cleared again below.
            mission.WriteToLog();            // write to logfile when activated
            mission.InitMissionDefDynamic();  // initialize dynamic fields

            // The first task is initialised only after taskIndex is reset, because GetCurrentTask
            // reads that index.
            taskIndex = 0;
            GetCurrentTask().InitTaskDynamic();
            PatientOnBoard = false;
            ActiveDialog = null;

            if (mission.Briefing != null)
            {
                // create init briefing
                new DialogPresenter(Phrases.Strings.ed(), mission.Briefing, mission).Show();
            }
        }

        /// <summary>
        /// End current mission, clean up
        /// </summary>
        public void Stop()
        {
            mission = null;
            // taskIndex is left unchanged here; Start resets it before it is read again.
            form.GetVoiceAnnouncer.ClearQueue();
            ActiveDialog = null;
        }

        public bool IsActive() { return mission != null && !mission.IsCompleted; }

        public MissionTaskJ GetCurrentTask() { return mission == null ? null : mission.Tasks[taskIndex]; }

        /// <summary>
        /// calls the Update method of the current task
        /// </summary>
        public void Update()
        {
            if (mission != null && !mission.IsCompleted)
            {
                // The previous task keeps getting updates alongside the current one until it
                // reports IsFinished.
                MissionTaskJ PrevTask = this.GetCurrentTask().PrevTask;

                if (PrevTask != null && !PrevTask.IsFinished)
                {
                    PrevTask.Update();
                }

                this.GetCurrentTask().Update();

                // Completion is checked right after the current task's update, so a task that
                // completes advances within the same call.
                if (this.GetCurrentTask().IsCompleted)
                {
                    AdvanceTask();
                }

                // Triggers are checked on every update while the mission runs, including the call
                // that completes it.
                if (mission.TriggeredDialogsList != null)
                {
                    foreach (TriggeredDialog TriggeredDialog in mission.TriggeredDialogsList)
                    {
                        TriggeredDialog.CheckTrigger();
                    }
                }
            }
        }

        public bool CanStart() { return form.LicenseValid && !this.IsActive() && !(-1 == form.SelectedMissionIndex); }
        public bool IsRunning() { return form.LicenseValid && this.IsActive(); }
        public bool IsIdle() { return form.LicenseValid && !this.IsActive(); }

        public void AdvanceTask() {
            // With a counter of 1 and three tasks the bound is 2. Indexes 0 and 1 advance, and
            // completing the task at index 2 marks the mission completed.
            if(taskIndex < mission.Tasks.Count * form.OwnAircraft.GetCounter()-1)
            {
                taskIndex++;
                GetCurrentTask().InitTaskDynamic();
            } else
            {
                mission.IsCompleted = true;
            }
        }
        /// <summary>
        /// Re-initialises the task it moves back to; does nothing at the first task.
        /// </summary>
        public void RewindTask() {
            if (taskIndex > 0) {
                taskIndex--;
                GetCurrentTask().InitTaskDynamic();
            }
        }

        /// <summary>
        /// Returns a text describing the state of the current mission.
        /// </summary>
        public string GetStatusText()
        {
            if (mission != null)
            {
                return mission.IsCompleted ? Phrases.Strings.Fi() : this.GetCurrentTask().ShortDescription;
            }
            return Phrases.Strings.e();
        }

        public void ShowDialog(string Text)
        {
            form.GetVoiceAnnouncer.PlaySound(Phrases.Strings.FJ());
            // A new dialog replaces any active one and starts out undismissed.
            ActiveDialog = new DialogState(Text);
        }

        public void HideDialog(string Text)
        {
            // Clears the dialog only when the text matches, so hiding an older dialog's text
            // leaves a newer dialog in place.
            if (ActiveDialog != null && ActiveDialog.Text == Text) ActiveDialog = null;
        }

        public bool IsDialogDismissed(string Text)
        {
            // True only for the currently active dialog with that text, and only once
            // DismissDialog has run for it.
            return Text == ActiveDialog?.Text && ActiveDialog.IsDismissed;
        }

        public void DismissDialog()
        {
            if (ActiveDialog != null)
            {
                ActiveDialog.IsDismissed = true;
            }
        }

        private int taskIndex = -1;
    }
}
