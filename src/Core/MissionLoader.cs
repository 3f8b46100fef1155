/*
 * Reads mission files from a folder under the application base directory and turns them into
 * MissionDefJ objects. It keeps two lists: every loaded mission, and the missions that start near
 * the aircraft. Load has to run first: it rebuilds the full list, loads the files in
 * case-insensitive name order, sorts the missions by Name and then forces Refresh. Refresh
 * recomputes the nearby list from the aircraft position and asks the form to reload its mission
 * combo. Errors are logged rather than thrown, at the level of the whole folder, one file or one
 * mission.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IxveRia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core
{
    public class MissionLoader
    {
        public MissionLoader(Form1 form)
        {
            this.form = form;

            var serializerSettings = new JsonSerializerSettings();
            // Only mission objects are deserialized with this converter; waypoints use the default
            // ToObject settings.
            serializerSettings.Converters.Add(new MissionTaskJsonConverter());

            _jsonSerializer = JsonSerializer.CreateDefault(serializerSettings);
        }

        private List<MissionDefJ> allMissions;
        private List<MissionDefJ> nearbyMissions;
        private Form1 form;
        /// <summary>
        /// Aircraft position at the last rebuild; it is null until the first rebuild, so the first
        /// unforced Refresh passes the distance check.
        /// </summary>
        private GeoPoint lastPosition;
        private JsonSerializer _jsonSerializer;

        public void Refresh(bool ForceReload)
        {
            // An unforced rebuild needs three things: no active mission, OwnAircraft.HoldsFor(1)
            // true, and either no previous position or a move of more than 10 from it as
            // DistanceTo measures it. A forced call skips all of these checks.
            if (ForceReload || (!form.MissionRunner.IsActive() && form.OwnAircraft.HoldsFor(1) && (lastPosition == null || lastPosition.DistanceTo(form.OwnAircraft.Position) > 10)))
            {

                nearbyMissions = new List<MissionDefJ>();
                // The position is recorded before the scan, so the next unforced Refresh measures
                // movement from this point.
                lastPosition = form.OwnAircraft.Position.Clone();

                foreach (MissionDefJ Mission in this.GetAllMissions())
                {
                    // The test is strict less-than, so a mission whose start lies exactly 50 away
                    // is not counted as nearby.
                    if (Mission.StartPOS.DistanceTo(form.OwnAircraft.Position) < 50)
                        nearbyMissions.Add(Mission);
                }

                form.LoadMissionCombo(); // update UI
            }
        }

        public List<MissionDefJ> GetAllMissions() { return allMissions; }
        /// <summary>
        /// The list returned depends on IsPanelVisible, so an index into it only means the same
        /// mission while that flag is unchanged.
        /// </summary>
        public List<MissionDefJ> GetActiveMissions() { return form.IsPanelVisible ? allMissions : nearbyMissions; }

        public void Load()
        {
            // The list is replaced before the license check, so an invalid license leaves it empty
            // and skips the final Refresh.
            allMissions = new List<MissionDefJ>();

            if (!form.LicenseValid) return;

            try
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Phrases.Strings.Dc());

                if (Directory.Exists(path))
                {
                    form.LogPlainLine();
                    form.LogPlainLine();
                    form.Log(Phrases.Strings.ez() + path + Phrases.Strings.aP(), Phrases.Strings.a());

                    foreach (var file in Directory
                     .EnumerateFiles(path)
                     .OrderBy(t => t, StringComparer.OrdinalIgnoreCase))
                    {
                        LoadFile(file);
                    }
                } else
                {
                    form.Log(Phrases.Strings.FA() + path + Phrases.Strings.Fa(), Phrases.Strings.c());
                }
            } catch (Exception ex)
            {
                form.Log(Phrases.Strings.FB() + ex.Message, Phrases.Strings.c());
            }

            // OrderBy is stable, so missions with equal names keep the order they were loaded in.
            allMissions = allMissions.OrderBy(t => t.Name).ToList();

            Refresh(true);
        }

        private void LoadFile(string FullPathName)
        {
            form.LogPlainLine();
            form.Log(Phrases.Strings.Fb() + FullPathName + Phrases.Strings.aP(), Phrases.Strings.a());

            try
            {
                string Developer;

                // get developer from file name
                string FileName = Path.GetFileName(FullPathName);
                int developerSeperatorIndex = FileName.IndexOf(Phrases.Strings.cX());
                // The index has to be at least 2. A missing separator (-1), or one at position 0
                // or 1, rejects the file; with the separator at index 2 the developer is the first
                // two characters.
                if (developerSeperatorIndex > 1)
                {
                    Developer = FileName.Substring(0, developerSeperatorIndex);
                } else
                {
                    form.Log(Phrases.Strings.FC() + FileName + Phrases.Strings.Fc(), Phrases.Strings.c());
                    return;
                }

                // Read the contents of the JSON file
                string jsonString = File.ReadAllText(FullPathName, Encoding.UTF8);

                JObject jsonObject = JObject.Parse(jsonString);

                // waypoints
                form.Log(Phrases.Strings.FD(), Phrases.Strings.a());


                List<MissionWaypointJ> AllMissionWaypoints = null;
                // A value under this key that is not an array fails the cast, and the general
                // handler at the end catches it, skipping the file.
                JArray AllMissionWaypointsToken = (JArray)jsonObject[Phrases.Strings.Fd()];
                if (AllMissionWaypointsToken != null)
                {
                    try
                    {
                        AllMissionWaypoints = AllMissionWaypointsToken.ToObject<List<MissionWaypointJ>>(); // Deserialize JSON to list of MissionWaypoint objects
                    } catch (JsonSerializationException sx)
                    {
                        form.Log(string.Format(Phrases.Strings.FE(), sx.LineNumber, sx.Message), Phrases.Strings.c());
                    }
                }
                // A file without usable waypoints is skipped entirely, since every mission takes
                // its task waypoints from this list.
                if (AllMissionWaypoints == null || AllMissionWaypoints.Count == 0)
                {
                    form.Log(Phrases.Strings.Fe(), Phrases.Strings.a());
                    return;
                }

                foreach (var wp in AllMissionWaypoints)
                {
                    wp.Init(form);
                }

                // Missions

                form.Log(Phrases.Strings.FF(), Phrases.Strings.a());
                JArray MissionsJson = (JArray)jsonObject[Phrases.Strings.Ff()];
                if (MissionsJson != null)
                {
                    for (int i = 0; i < MissionsJson.Count; i++)
                    {
                        JToken missionToken = MissionsJson[i];

                        try
                        {
                            // Each mission is parsed separately. A serialization error in one is
                            // logged with its 1-based position and line number, and the remaining
                            // missions still load.
                            MissionDefJ Mission = missionToken.ToObject<MissionDefJ>(_jsonSerializer); // Deserialize JSON to MissionDef object

                            // Other exceptions, such as the one thrown here for a missing waypoint
                            // ID, leave this loop and end the file; missions already added from
                            // that file stay loaded.
                            Mission.InitMissionDefStatic(form, Developer, AllMissionWaypoints);

                            if (form.IsPanelVisible)
                            {
                                Mission.WriteToLog();
                            }

                            // Every loaded mission gets its flight plan written, while the log
                            // dump above only happens when the panel is visible.
                            Mission.WriteFlightPlan();

                            allMissions.Add(Mission);
                        } catch (JsonSerializationException mx)
                        {
                            var missionLineInfo = missionToken as IJsonLineInfo;
                            var missionTokenLine = missionLineInfo == null || !missionLineInfo.HasLineInfo() ? 0 : missionLineInfo.LineNumber;

                            form.Log(string.Format(Phrases.Strings.FG(), i + 1, missionTokenLine, mx.Message), Phrases.Strings.c());
                        }
                    }
                } else
                {
                    form.Log(Phrases.Strings.Fg(), Phrases.Strings.a());
                }
            } catch (JsonReaderException jrex)
            {
                form.Log(string.Format(Phrases.Strings.FH(), FullPathName, jrex.LineNumber, jrex.Message), Phrases.Strings.c());
            } catch (Exception ex)
            {
                form.Log(Phrases.Strings.Fh() + FullPathName + Phrases.Strings.FI() + ex.Message, Phrases.Strings.c());
            }
        }
    }
}
