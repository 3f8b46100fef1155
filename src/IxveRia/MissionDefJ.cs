/*
 * Holds one mission as deserialized from a mission file, together with the runtime data built on
 * it. InitMissionDefStatic runs once after parsing. It passes the mission to each task's
 * InitTaskStatic, gives the mission its own waypoint list taken from the file's shared list,
 * corrects task distances and builds the triggered dialogs. InitMissionDefDynamic runs at mission
 * start and resets completion, triggered dialogs and simulator waypoint numbering. WriteToLog
 * dumps the mission, and WriteFlightPlan writes an XML flight plan through the task waypoints,
 * using ToMSFSFormat and ConvertToDMS for positions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Core;
using App.SimObjects;

namespace IxveRia
{
    public class MissionDefJ
    {
        /// <summary>
        /// Required.Always makes deserialization fail for a mission without Name or Tasks, and the
        /// loader logs that as a per-mission error.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
        public string Name { get; set; }
        public string[] Briefing { get; set; }
        [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
        public List<MissionTaskJ> Tasks { get; set; }
        public List<MissionTriggeredDialogDefinitionJ> TriggeredDialogs { get; set; }
        public bool IsCompleted {  get; set; }
        /// <summary>
        /// Filled only by CloneWaypoints, so it stays null until InitMissionDefStatic has run.
        /// </summary>
        public List<MissionWaypointJ> Waypoints { get; private set; }
        public List<TriggeredDialog> TriggeredDialogsList { get; set; }

        public Form1 Form;
        private string m_Developer;

        /// <summary>
        /// Left at this default, GetHeliCallsign builds the callsign from the aircraft instead.
        /// </summary>
        public string HeliCallsign {  get; set; } = Phrases.Strings.e();

        public void InitMissionDefStatic(Form1 Form, string Developer, List<MissionWaypointJ> AllMissionFileWaypoints)
        {
            this.Form = Form;
            this.m_Developer = Developer;

            // Tasks are initialised before the waypoints are cloned, and distances are corrected
            // only after the mission's waypoint list exists.
            foreach (MissionTaskJ Task in Tasks)
            {
                Task.InitTaskStatic(this);
            }

            // Throws if a referenced waypoint ID is not in the file, and that ends loading of the
            // rest of the file.
            CloneWaypoints(AllMissionFileWaypoints);

            foreach (MissionTaskJ Task in Tasks)
            {
                Task.CheckAndCorrectDefaultDistances();
            }

            if (TriggeredDialogs != null)
            {
                // Stays null when the mission defines no triggered dialogs, and callers check for
                // that null.
                TriggeredDialogsList = new List<TriggeredDialog>();
                if (TriggeredDialogs != null)
                {
                    foreach (MissionTriggeredDialogDefinitionJ definition in TriggeredDialogs)
                    {
                        TriggeredDialog TriggeredDialog = new TriggeredDialog(definition.ID, definition.Trigger, definition.Lines, this);
                        TriggeredDialogsList.Add(TriggeredDialog);
                    }
                }
            }
        }

        public void InitMissionDefDynamic()
        {
            IsCompleted = false;

            if (TriggeredDialogsList != null)
            {
                foreach (TriggeredDialog TriggeredDialog in TriggeredDialogsList)
                {
                    TriggeredDialog.Reset();
                }
            }

            // Numbering restarts at 0 on every start. Only visible waypoints whose type is not
            // Normal get an ID, in Waypoints order.
            FSUserWaypointIndex = 0;

            foreach (MissionWaypointJ Waypoint in Waypoints)
            {
                if (Waypoint.WaypointType != WaypointType.Normal && Waypoint.IsVisible)
                {
                    // With SimVersion 11, two such waypoints are numbered 1 and 2; otherwise they
                    // are numbered 0 and 1, each case formatted with its own pattern.
                    if (11 == Form.SimVersion)  // use fs waypoint type 1-based
                    {
                        Waypoint.FSUserWaypointID = string.Format(Phrases.Strings.Ey(), FSUserWaypointIndex + 1);
                    } else              // use fs waypoint type 0-based
                    {
                        Waypoint.FSUserWaypointID = string.Format(Phrases.Strings.EZ(), FSUserWaypointIndex);
                    }

                    FSUserWaypointIndex++;
                }
            }
        }

        private void CloneWaypoints(List<MissionWaypointJ> AllMissionFileWaypoints)
        {
            Waypoints = new List<MissionWaypointJ>();

            FSUserWaypointIndex = 0;

            if (Tasks != null)
            {
                // The first and last task waypoints are added ahead of the rest, so they lead the
                // list: tasks at A, B, C give Waypoints A, C, B, followed by any trigger
                // waypoints. An empty Tasks list throws here.
                CloneWaypointWithID(Tasks[0].WaypointID, AllMissionFileWaypoints);
                CloneWaypointWithID(Tasks[Tasks.Count - 1].WaypointID, AllMissionFileWaypoints);

                foreach (MissionTaskJ Task in Tasks)
                {
                    CloneWaypointWithID(Task.WaypointID, AllMissionFileWaypoints);
                }
            }

            if (TriggeredDialogs != null)
            {
                foreach (MissionTriggeredDialogDefinitionJ TriggeredDialog in TriggeredDialogs)
                {
                    CloneWaypointWithID(TriggeredDialog.Trigger.WaypointID, AllMissionFileWaypoints);
                }
            }
        }

        private void CloneWaypointWithID(string WaypointID, List<MissionWaypointJ> AllMissionFileWaypoints)
        {
            // Duplicates are skipped by ID, so each ID appears at most once per mission.
            if (!Waypoints.Any(l => l.ID == WaypointID))
            {
                MissionWaypointJ WaypointToClone = AllMissionFileWaypoints.FirstOrDefault(l => l.ID == WaypointID);
                if (WaypointToClone == null)
                    throw new Exception(Phrases.Strings.Ez() + this.Name + Phrases.Strings.eA() + WaypointID + Phrases.Strings.ea());

                MissionWaypointJ ClonedWaypoint = WaypointToClone.Clone();
                // A waypoint is hidden when any task at that waypoint reports
                // MakesWaypointInvisible.
                ClonedWaypoint.IsVisible = !Tasks.Any(l => l.MakesWaypointInvisible() && l.WaypointID == ClonedWaypoint.ID);
                Waypoints.Add(ClonedWaypoint);
            }
        }

        public string Developer { get { return m_Developer; } }
        /// <summary>
        /// Depends on Tasks[0].Waypoint being set; the loader's Refresh uses this value to find
        /// nearby missions.
        /// </summary>
        public GeoPoint StartPOS => Tasks[0].Waypoint.POS;
        public MissionWaypointJ GetWaypointByID(string WaypointID)
        {
            // Returns the first match, and throws instead of returning null when there is none.
            MissionWaypointJ Waypoint = Waypoints.FirstOrDefault(l => l.ID == WaypointID);
            if (Waypoint == null)
                throw new Exception(Phrases.Strings.Ez() + this.Name + Phrases.Strings.eA() + WaypointID + Phrases.Strings.ea());
            return Waypoint;
        }
        public MissionTaskJ GetTaskByID(string TaskID)
        {
            MissionTaskJ Task = Tasks.FirstOrDefault(l => l.ID == TaskID);
            if (Task == null)
                throw new Exception(Phrases.Strings.Ez() + this.Name + Phrases.Strings.eB() + TaskID + Phrases.Strings.ea());
            return Task;
        }

        /// <summary>
        /// Verbose logging is forced on for this dump, and the finally block restores the caller's
        /// setting even if logging throws. The patient-on-board flag is not restored.
        /// </summary>
        public void WriteToLog()
        {
            bool enabled = Form.VerboseLogging;
            try
            {
                Form.MissionRunner.PatientOnBoard = false;
                Form.VerboseLogging = true;

                Form.LogPlainLine();
                Form.Log(Phrases.Strings.eb(), Phrases.Strings.a());
                Form.Log(Phrases.Strings.eC() + Name, Phrases.Strings.a());
                Form.Log(Phrases.Strings.ec() + Developer, Phrases.Strings.a());
                Form.Log(Phrases.Strings.eD() + HeliCallsign, Phrases.Strings.a());

                if (Briefing != null)
                {
                    // The briefing is logged through a presenter built from the stored lines, so
                    // it needs no task lookup.
                    new DialogPresenter(Phrases.Strings.ed(), Briefing, this).LogDialog();
                }

                Form.Log(Phrases.Strings.eE(), Phrases.Strings.a());
                foreach (MissionWaypointJ Waypoint in Waypoints)
                {
                    // Only waypoints referenced by a task or by a trigger are logged.
                    if (UsesWaypoint(Waypoint))
                    {
                        Waypoint.WriteToLog();
                    }
                }

                Form.Log(Phrases.Strings.ee(), Phrases.Strings.a());
                foreach (MissionTaskJ Task in Tasks)
                {
                    Task.WriteToLog();
                }

                if (TriggeredDialogsList != null)
                {
                    Form.Log(Phrases.Strings.eF(), Phrases.Strings.a());
                    foreach (TriggeredDialog TriggeredDialog in TriggeredDialogsList)
                    {
                        TriggeredDialog.LogDialog();
                    }
                }
            } finally
            {
                Form.VerboseLogging = enabled;
            }
        }

        private bool UsesWaypoint(MissionWaypointJ Waypoint)
        {
            return (Tasks != null && Tasks.Any(l => l.WaypointID == Waypoint.ID)) || 
                   (TriggeredDialogs != null && TriggeredDialogs.Any(l => l.Trigger.WaypointID == Waypoint.ID));
        }

        private string GetHeliCallsign()
        {
            // Compares against the same default the property starts with, so an explicit callsign
            // from the file takes precedence.
            return HeliCallsign == Phrases.Strings.e() ? Form.OwnAircraft.BuildCallsign() : HeliCallsign;
        }

        public string HeliCallsignString => TextFormatter.FormatSpelling(GetHeliCallsign());

        public void WriteFlightPlan()
        {
            string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Phrases.Strings.ET(), Phrases.Strings.ef());
            // Developer and Name are joined by the separator and stripped of invalid characters
            // and dots, then the extension is added. After that, spaces become hyphens and the
            // whole name is lower-cased.
            string FileName = SanitizeFileName(Developer + Phrases.Strings.cX() + Name) + Phrases.Strings.eG();
            FileName = FileName.Replace(' ', '-').ToLower();
            string FullPath = Path.Combine(Folder, FileName);

            // The folder is created when needed, and an existing plan with the same file name is
            // deleted before writing.
            if(!Directory.Exists(Folder))
                Directory.CreateDirectory(Folder);

            // remove file if it already exists
            if (File.Exists(FullPath))
            {
                File.Delete(FullPath);
            }

            // Create a new StringBuilder for the XML content
            var xml = new StringBuilder();

            MissionWaypointJ StartRouteWaypoint = Tasks[0].Waypoint;
            MissionWaypointJ LastRouteWaypoint = Tasks[Tasks.Count - 1].Waypoint;

            // round like this to avoid CTDs!
            var cruisingAlt = Math.Ceiling(Tasks.Max(l => l.Waypoint.Alt) / 1000) * 1000 + 1500;

            // Start the XML document
            xml.AppendLine(Phrases.Strings.eg());
            xml.AppendLine(Phrases.Strings.eH());
            xml.AppendLine(Phrases.Strings.eh());
            xml.AppendLine(Phrases.Strings.eI());
            xml.AppendLine(Phrases.Strings.ei());
            xml.AppendLine(Phrases.Strings.eJ());
            xml.AppendLine(Phrases.Strings.ej());
            xml.AppendLine(string.Format(Phrases.Strings.eK(), cruisingAlt));

            // Departure and destination come from the first and last tasks even when those
            // waypoints are hidden.
            xml.AppendLine(Phrases.Strings.ek() + StartRouteWaypoint.ID + Phrases.Strings.eL());
            xml.AppendLine(Phrases.Strings.el() + ToMSFSFormat(StartRouteWaypoint.POS) + Phrases.Strings.eM());
            xml.AppendLine(Phrases.Strings.em() + LastRouteWaypoint.ID + Phrases.Strings.eN());
            xml.AppendLine(Phrases.Strings.en() + ToMSFSFormat(LastRouteWaypoint.POS) + Phrases.Strings.eO());

            MissionWaypointJ LastWaypoint = null;

            foreach (MissionTaskJ Task in Tasks)
            {
                // Only consecutive repeats of the same waypoint object are collapsed, and hidden
                // waypoints are skipped: tasks at A, A, B, A write A, B, A.
                if (LastWaypoint != Task.Waypoint && Task.Waypoint.IsVisible)
                {
                    WriteWaypoint(xml, Task.Waypoint);

                    LastWaypoint = Task.Waypoint;
                }
            }

            // Close the remaining elements
            xml.AppendLine(Phrases.Strings.eo());
            xml.AppendLine(Phrases.Strings.eP());

            // Write the XML content to a file
            File.WriteAllText(FullPath, xml.ToString());
        }

        public string SanitizeFileName(string input)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            // Removes dots as well as invalid file name characters, then trims surrounding
            // whitespace.
            return new string(input.Where(c => !invalidChars.Contains(c) && c != '.').ToArray()).Trim();
        }

        private void WriteWaypoint(StringBuilder xml, MissionWaypointJ Waypoint)
        {
            // HospitalHeliport waypoints get the airport form, with extra lines carrying the ID;
            // every other type uses the other form.
            var isAirport = Waypoint.WaypointType == WaypointType.HospitalHeliport;

            xml.AppendLine(Phrases.Strings.ep() + Waypoint.ID + Phrases.Strings.eQ());
            xml.AppendLine(Phrases.Strings.eq() + (isAirport ? Phrases.Strings.er() : Phrases.Strings.eR()) + Phrases.Strings.eS());
            xml.AppendLine(Phrases.Strings.es() + ToMSFSFormat(Waypoint.POS) + Phrases.Strings.eT());

            if (isAirport)
            {
                xml.AppendLine(Phrases.Strings.et());
                xml.AppendLine(Phrases.Strings.eU() + Waypoint.ID + Phrases.Strings.eu());
                xml.AppendLine(Phrases.Strings.eV());
            }

            xml.AppendLine(Phrases.Strings.ev());
        }

        public static string ToMSFSFormat(GeoPoint POS)
        {
            string Latitude = ConvertToDMS(POS.GetLatitude(), true);
            string Longitude = ConvertToDMS(POS.GetLongitude(), false);
            // Altitude is converted from meters to feet and then truncated toward zero: -12.7 feet
            // gives the negative prefix and 12.
            double Altitude = GeoMath.MetersToFeet(POS.GetAltitude());

            var AltitudePrefix = Altitude >= 0 ? Phrases.Strings.eW() : Phrases.Strings.cX();
            var AltitudeSuffix = string.Format(Phrases.Strings.ew(), AltitudePrefix, Math.Abs((int)Altitude));

            return Latitude + Phrases.Strings.BW() + Longitude + Phrases.Strings.BW() + AltitudeSuffix;
        }

        private static string ConvertToDMS(double Val, bool IsLatitude)
        {
            string Quadrant;
            if (IsLatitude)
            {
                // The sign picks the hemisphere text; non-negative values use the first string of
                // each pair.
                Quadrant = Val >= 0 ? Phrases.Strings.ex() : Phrases.Strings.eX();
            } else
            {
                Quadrant = Val >= 0 ? Phrases.Strings.ey() : Phrases.Strings.eY();
            }

            Val = Math.Abs(Val); // Ensure the value is positive
            int Degrees = (int)Val;
            // Example: 47.5125 gives 47 degrees and 30.75 minutes, so 30 minutes and about 45
            // seconds.
            double Minutes = (Val - Degrees) * 60;
            int MinutesInt = (int)Minutes;
            double Seconds = (Minutes - MinutesInt) * 60;
            // Invariant culture keeps the decimal point in the seconds the same regardless of the
            // system locale.
            return string.Format(CultureInfo.InvariantCulture, Phrases.Strings.eZ(), Quadrant, Degrees, MinutesInt, Seconds);
        }

        /// <summary>
        /// Counts the numbered waypoints; CloneWaypoints and InitMissionDefDynamic reset it to 0.
        /// </summary>
        public uint FSUserWaypointIndex;
    }
}
