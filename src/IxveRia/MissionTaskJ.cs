/*
 * Base class for one step of a mission that links a deserialized task definition to its waypoint,
 * task class and mission, and tracks progress through string states. InitTaskStatic must run first
 * to attach the mission and form. InitTaskDynamic then resets timing, and each subclass sets its
 * starting State there. Update is called repeatedly and records wall-clock time since the last
 * call, per-state durations, and the previous and current waypoint distances, which the protected
 * helpers compare with thresholds to catch crossings within one cycle. Waypoint, TaskClass and
 * Environment are resolved from the mission and the task loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Microsoft.FlightSimulator.SimConnect;
using Newtonsoft.Json;

namespace IxveRia
{
    public class MissionTaskJ
    {
        private MissionWaypointJ m_Waypoint;
        private string m_PrevState;
        private string m_State;
        private DateTime? PrevUpdateTime;
        private double PrevInStateDuration;
        /// <summary>
        /// Seconds summed per state name over the whole run, kept after a state is left, so
        /// repeated stays in a state add up; InitTaskDynamic creates it fresh.
        /// </summary>
        private Dictionary<string, StateDurations> TotalStateDurations;
        private DateTime? PrevPlayTime;
        private ConfigStore m_Environment;
        /// <summary>
        /// Distance at the latest and at the previous Update. The previous one stays null until
        /// Update has run twice, which keeps WaypointToDistPassed false until then.
        /// </summary>
        private double? m_WaypointDist_NM;
        private double? m_PrevWaypointDist_NM;

        [JsonProperty(Required = Required.Always)]
        public string ID { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string TaskClassID { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string WaypointID { get; set; }
        public string[] PropertyMods { get; set; }
        public MissionModifyDialogDefinitionJ[] DialogMods { get; set; }

        public Form1 Form { get; private set; }
        public MissionDefJ Mission { get; private set; }
        public bool IsCompleted { get; protected set; }
        public bool IsFinished { get; protected set; }

        /// <summary>
        /// Seconds between the last two Update calls, and 0 on the first call after
        /// InitTaskDynamic.
        /// </summary>
        public double DeltaTime { get; private set; }
        protected double InStateDuration { get; private set; }

        /// <summary>
        /// This must run before anything that reads Form or Waypoint, since both come from the
        /// mission passed here.
        /// </summary>
        public virtual void InitTaskStatic(MissionDefJ Mission)
        {
            this.Mission = Mission;
            this.Form = Mission.Form;
        }

        /// <summary>
        /// State is not touched here, so each subclass sets its starting State after calling this.
        /// </summary>
        public virtual void InitTaskDynamic()
        {
            IsCompleted = false;
            PrevUpdateTime = null;
            PrevPlayTime = null;
            TotalStateDurations = new Dictionary<string, StateDurations>();
            PrevInStateDuration = 0;
            InStateDuration = 0;
        }

        /// <summary>
        /// Empty hook; MissionTaskLandJ overrides it to cap two default distances by the length of
        /// the leg.
        /// </summary>
        public virtual void CheckAndCorrectDefaultDistances()
        {
        }

        /// <summary>
        /// Setting State writes a log entry
        /// </summary>
        protected string State
        {
            get
            {
                return m_State;
            }
            set
            {
                // Only a real change is logged, and the first assignment from null uses a format
                // without an old state. Both formats read WaypointDistance_NM, so Waypoint and
                // Form must already be available.
                if (m_State != value)
                {
                    if (m_State != null)
                    {
                        Form.Log(string.Format(Phrases.Strings.FS(), ID, m_State, value, WaypointDistance_NM), Phrases.Strings.a());
                    }
                    else
                    {
                        Form.Log(string.Format(Phrases.Strings.Fs(), ID, value, WaypointDistance_NM), Phrases.Strings.a());
                    }
                    m_State = value;
                }
            }
        }

        /// <summary>
        /// The first call builds Environment from the task class and the task's own modifications.
        /// </summary>
        public double GetEnvNumber(string Key) { return Environment.GetDouble(Key); }

        protected bool InStateDurationPassed(double Duration)
        {
            // True only on the Update where the time in the current state first goes past
            // Duration. Example: with Duration 5 and samples of 4.8 and 5.1 s, 4.8 <= 5 and 5.1 >
            // 5 give true, and later calls give false until the state is entered again.
            return PrevInStateDuration <= Duration && InStateDuration > Duration;
        }

        protected bool TotalStateDurationPassed(double Duration)
        {
            StateDurations Stat;
            // Unlike InStateDurationPassed, this uses all time spent in the current state over
            // every stay; it is false before that state has had an Update.
            TotalStateDurations.TryGetValue(State, out Stat);
            return Stat != null && Stat.PrevTotalSeconds <= Duration && Stat.TotalSeconds > Duration;
        }

        /// <summary>
        /// Zeroing both totals lets TotalStateDurationPassed fire again for that state; a state
        /// that never had an Update is left alone.
        /// </summary>
        protected void ResetTotalDuration(string State)
        {
            StateDurations Stat;
            TotalStateDurations.TryGetValue(State, out Stat);
            if (Stat != null)
            {
                Stat.PrevTotalSeconds = 0;
                Stat.TotalSeconds = 0;
            }
        }

        /// <summary>
        /// Checks if distance to waypoint crossed a certain threshold from longer to shorter during update cycle
        /// </summary>
        public bool WaypointToDistPassed(double Distance_NM)
        {
            // Example: with a threshold of 2 NM, a previous distance of 2.1 and a current one of
            // 1.9 give true, while moving away or already starting inside gives false.
            return m_PrevWaypointDist_NM != null && m_WaypointDist_NM != null && m_PrevWaypointDist_NM >= Distance_NM && m_WaypointDist_NM < Distance_NM;
        }

        public virtual string GetStateInfo()
        {
            return State;
        }

        public virtual bool MakesWaypointInvisible()
        {
            return false;
        }

        #region Properties

        public double WaypointDistance_NM
        {
            get
            {
                // Computed from the current aircraft position on each read, unlike the distances
                // that Update stores.
                return GeoMath.MetersToNauticalMiles(Waypoint.POS.DistanceTo(Form.OwnAircraft.Position));
            }
        }

        protected bool IsWaypointTuple(WaypointType WaypointType, RadioType RadioType, bool IsVisible)
        {
            return WaypointType == Waypoint.WaypointType && RadioType == Waypoint.RadioType && IsVisible == Waypoint.IsVisible;
        }

        public MissionTaskClassJ TaskClass
        {
            // Looked up again on every read through the form's task loader, which throws when the
            // class ID is unknown.
            get { return Form.TaskLoader.FindTaskClass(TaskClassID); }
        }

        public ConfigStore Environment
        {
            get
            {
                // Built once on first read: the class Properties load first and the task's
                // PropertyMods second, each only when not null. Later changes to either array do
                // not reach the stored store.
                if (m_Environment == null)
                {
                    m_Environment = new ConfigStore(Form);
                    var PropertyDefs = TaskClass.Properties;
                    var PropertyMods = this.PropertyMods;
                    if (PropertyDefs != null)
                    {
                        m_Environment.LoadLines(PropertyDefs, false);
                    }
                    if (PropertyMods != null)
                    {
                        m_Environment.LoadLines(PropertyMods, true);
                    }
                }
                return m_Environment;
            }
        }

        public MissionModifyDialogDefinitionJ GetModifyDialogDefinitionByID(string ID)
        {
            // A task without DialogMods gives null here, just like an unknown ID, and unlike the
            // lookup in MissionTaskClassJ nothing is logged.
            MissionModifyDialogDefinitionJ Definition = DialogMods?.FirstOrDefault(d => d.ID == ID);
            if (Definition != null)
            {
                Definition.Form = Form;
            }
            return Definition;
        }

        public DialogPresenter GetDialogByID(string ID)
        {
            return new DialogPresenter(ID, this);
        }

        public MissionWaypointJ Waypoint
        {
            get
            {
                // Resolved by WaypointID on first use; a null result is looked up again on the
                // next read.
                if (m_Waypoint == null)
                {
                    m_Waypoint = Mission.GetWaypointByID(WaypointID);
                }
                return m_Waypoint;
            }
        }

        /// <summary>
        /// If preceding task exists and is Arrival task
        /// </summary>
        public bool HasArrival { get { return PrevTask != null && PrevTask is MissionTaskArrivalJ; } }

        public double HeliDistToWaypoint_NM
        {
            get { return GeoMath.MetersToNauticalMiles(Waypoint.POS.DistanceTo(Form.OwnAircraft.Position)); }
        }

        /// <summary>
        /// Both neighbour distances return -1 when there is no neighbour task, so callers that
        /// compare them with thresholds must check the neighbour first.
        /// </summary>
        protected double DistToNextWaypoint_NM
        {
            get { return NextTask != null ? GeoMath.MetersToNauticalMiles(Waypoint.POS.DistanceTo(NextTask.Waypoint.POS)) : -1; }
        }

        protected double DistToPrevWaypoint_NM
        {
            get { return PrevTask != null ? GeoMath.MetersToNauticalMiles(Waypoint.POS.DistanceTo(PrevTask.Waypoint.POS)) : -1; }
        }

        public virtual void WriteToLog()
        {
            // Logs the task's identity, the patient flag, the distance to the next task's waypoint
            // when one exists, and every Environment entry; reading Environment here builds it if
            // needed.
            Form.Log(Phrases.Strings.FT(), Phrases.Strings.a());
            Form.Log(Phrases.Strings.Ft() + ID, Phrases.Strings.a());
            Form.Log(Phrases.Strings.FU() + TaskClassID, Phrases.Strings.a());
            Form.Log(Phrases.Strings.Fu() + Waypoint.ID + Phrases.Strings.Fr(), Phrases.Strings.a());
            Form.Log(string.Format(Phrases.Strings.FV(), Form.MissionRunner.PatientOnBoard), Phrases.Strings.a());
            if (NextTask != null)
            {
                Form.Log(string.Format(Phrases.Strings.Fv(), DistToNextWaypoint_NM), Phrases.Strings.a());
            }
            if (Environment.GetEntries().Count() != 0)
            {
                Form.Log(Phrases.Strings.FW(), Phrases.Strings.a());
                foreach (var kvp in Environment.GetEntries())
                {
                    Form.Log(Phrases.Strings.Fw() + kvp.Key + Phrases.Strings.Fl() + kvp.Value.Text, Phrases.Strings.a());
                }
            }
        }

        public virtual void Update()
        {
            // DateTime.Now is used, so DeltaTime follows real time between calls rather than
            // simulator time.
            var TimeNow = DateTime.Now;
            DeltaTime = PrevUpdateTime != null ? (TimeNow - PrevUpdateTime.Value).TotalSeconds : 0;
            PrevUpdateTime = TimeNow;

            // A null State makes the dictionary throw here, which is why subclasses must set State
            // in InitTaskDynamic before the first Update.
            if (!TotalStateDurations.ContainsKey(m_State))
            {
                TotalStateDurations.Add(m_State, new StateDurations());
            }
            TotalStateDurations[m_State].PrevTotalSeconds = TotalStateDurations[m_State].TotalSeconds;
            TotalStateDurations[m_State].TotalSeconds = TotalStateDurations[m_State].TotalSeconds + DeltaTime;

            // After a state change the in-state counter restarts at 0 and this cycle's DeltaTime
            // is not counted there, though it was already added to the new state's total above.
            if (m_State != m_PrevState)
            {
                PrevInStateDuration = 0;
                InStateDuration = 0;
                m_PrevState = m_State;
            }
            else
            {
                PrevInStateDuration = InStateDuration;
                InStateDuration += DeltaTime;
            }

            // The previous distance is shifted before the new one is read, which gives
            // WaypointToDistPassed its two samples.
            m_PrevWaypointDist_NM = m_WaypointDist_NM;
            m_WaypointDist_NM = GeoMath.MetersToNauticalMiles(Waypoint.POS.DistanceTo(Form.OwnAircraft.Position));
        }

        public string ShortDescription
        {
            get
            {
                // Bearing and distance appear only for a visible waypoint, and the user waypoint
                // ID only when one is set.
                string PatientOnBoardFlag = Form.MissionRunner.PatientOnBoard ? Phrases.Strings.cC() : Phrases.Strings.e();
                string WaypointDistStr = Waypoint.IsVisible ? Waypoint.BearingDistance + Phrases.Strings.Fl() : Phrases.Strings.e();
                string FSUserWaypointIDStr = Waypoint.FSUserWaypointID != null ? Phrases.Strings.CW() + Waypoint.FSUserWaypointID + Phrases.Strings.r() : Phrases.Strings.e();
                return WaypointDistStr + PatientOnBoardFlag + Phrases.Strings.BM() + TaskClassID + Phrases.Strings.FX() + Waypoint.ID + FSUserWaypointIDStr;
            }
        }

        protected void PlayLine(string Line)
        {
            DialogPresenter Dialog = new DialogPresenter(new string[] { Line }, this);
            Dialog.Show();
        }

        protected void PlayLineWithMinInterval(string Line, double MinIntervalInSec)
        {
            DateTime TimeNow = DateTime.Now;
            // A line plays only when MinIntervalInSec has passed since the last line played here,
            // and only while the voice announcer is idle unless the interval is 0. A skipped line
            // leaves PrevPlayTime unchanged, so the next call tries again.
            if (PrevPlayTime == null || (TimeNow - PrevPlayTime.Value).TotalSeconds >= MinIntervalInSec)
            {
                if (!Form.GetVoiceAnnouncer.IsBusy || 0 == MinIntervalInSec)
                {
                    PlayLine(Line);
                    PrevPlayTime = TimeNow;
                }
            }
        }

        public string DefaultAfterLandingInstruction
        {
            get { return !IsFinalLanding ? Phrases.Strings.Fx() : Phrases.Strings.FY(); }
        }

        public string DefaultAfterLandingInstructionReadback
        {
            get { return !IsFinalLanding ? Phrases.Strings.Fy() : Phrases.Strings.FZ(); }
        }

        /// <summary>
        /// Get the next task in the Mission defintion; null if we are already at the last task
        /// </summary>
        public MissionTaskJ NextTask
        {
            get
            {
                // IndexOf scans the mission's task list on every read to find this task's
                // position.
                int Ind = Mission.Tasks.IndexOf(this);
                return Ind < Mission.Tasks.Count - 1 ? Mission.Tasks[Ind + 1] : null;
            }
        }

        /// <summary>
        /// Get the preceding task in the Mission defintion; null if we are still at the first task
        /// </summary>
        public MissionTaskJ PrevTask
        {
            get
            {
                int Ind = Mission.Tasks.IndexOf(this);
                return Ind > 0 ? Mission.Tasks[Ind - 1] : null;
            }
        }

        /// <summary>
        /// If this waypoint is the final waypoint (remainder of waypoint list contains no "Land" tasks)
        /// </summary>
        public bool IsFinalLanding
        {
            get
            {
                for (MissionTaskJ NextTask = this.NextTask; NextTask != null; NextTask = NextTask.NextTask)
                {
                    if (Phrases.Strings.Fz() == NextTask.TaskClassID) { return false; }
                }
                return true;
            }
        }

        public bool IsFirstTask
        {
            get { return Mission.Tasks.IndexOf(this) == 0; }
        }

        #endregion

        /// <summary>
        /// Holds a running total and its value one Update earlier, so a threshold crossing can be
        /// seen between the two.
        /// </summary>
        private class StateDurations
        {
            public double PrevTotalSeconds;
            public double TotalSeconds;
        }
    }
}
