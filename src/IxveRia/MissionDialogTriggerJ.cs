/*
 * Decides when a triggered dialog fires. Fires is polled and returns true on the call where the
 * own aircraft's distance to a waypoint crosses Value, in the direction set by Reference, once
 * CompletedTask is completed. All five settings are required in the JSON. SetDialog must be called
 * before Waypoint, CompletedTask, WriteToLog or Fires, because they look up the waypoint and the
 * task through the dialog's mission. Fires keeps the previous distance between calls, so the first
 * call never fires.
 */
using IxveRia;
using Newtonsoft.Json;
using System;
using App.SimObjects;

namespace IxveRia
{
    public class MissionDialogTriggerJ
    {
        private MissionWaypointJ m_Waypoint;
        private MissionTaskJ m_CompletedTask;

        private TriggeredDialog m_Dialog;
        /// <summary>
        /// Distance from the previous Fires call; null until the first call.
        /// </summary>
        private double? m_PrevDist_NM;

        [JsonProperty(Required = Required.Always)]
        public TriggerType Type { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string WaypointID { get; set; }

        [JsonProperty(Required = Required.Always)]
        public TriggerReference Reference { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double Value { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string CompletedTaskID { get; set; }

        public MissionDialogTriggerJ()
        {
        }

        public void SetDialog(TriggeredDialog Dialog)
        {
            m_Dialog = Dialog;
        }

        public MissionWaypointJ Waypoint
        {
            get
            {
                if (m_Waypoint == null)
                {
                    // Cached only once a lookup succeeds; a null result is looked up again on the
                    // next access.
                    m_Waypoint = m_Dialog.Mission.GetWaypointByID(this.WaypointID);
                }
                return m_Waypoint;
            }
        }

        public MissionTaskJ CompletedTask
        {
            get
            {
                if (m_CompletedTask == null)
                {
                    m_CompletedTask = m_Dialog.Mission.GetTaskByID(CompletedTaskID);
                }
                return m_CompletedTask;
            }
        }

        public void WriteToLog()
        {
            Form1 form = m_Dialog.Form;
            form.Log(Phrases.Strings.M(), Phrases.Strings.a());
            form.Log(Phrases.Strings.m() + this.Type.ToString(), Phrases.Strings.a());
            form.Log(Phrases.Strings.N() + this.Waypoint.ID, Phrases.Strings.a());
            form.Log(Phrases.Strings.n() + this.Reference.ToString(), Phrases.Strings.a());
            form.Log(string.Format(Phrases.Strings.O(), this.Value), Phrases.Strings.a());
            form.Log(Phrases.Strings.o() + this.CompletedTask.ID, Phrases.Strings.a());
        }

        public bool Fires()
        {
            double distanceNm = Core.GeoMath.MetersToNauticalMiles(Waypoint.POS.DistanceTo(m_Dialog.Form.OwnAircraft.Position));
            bool fires = false;

            if (CompletedTask.IsCompleted)
            {
                // Reference values other than the two cases below leave fires false.
                switch (this.Reference)
                {
                    // Fires only on crossings: FromWaypoint when moving from at or inside Value to
                    // beyond it, ToWaypoint the reverse. Example: with Value 2, previous 2.1 and
                    // now 1.9, ToWaypoint fires.
                    case TriggerReference.FromWaypoint:
                        fires = m_PrevDist_NM.HasValue && m_PrevDist_NM.Value <= Value && distanceNm > Value;
                        break;
                    case TriggerReference.ToWaypoint:
                        fires = m_PrevDist_NM.HasValue && m_PrevDist_NM.Value >= Value && distanceNm < Value;
                        break;
                }
            }
            // Stored on every call, whether or not the task is complete, so a crossing that
            // happened before completion does not fire afterwards.
            m_PrevDist_NM = distanceNm;
            return fires;
        }
    }
}
