/*
 * Loads missions from JSON files that MissionFiles writes next to the test assembly, then flies
 * them through the Harness. Started brings up a shown window held at the near start. The tests act
 * as the user would: Ctrl+key presses go to Form1_KeyDown, and they also use the mission combo,
 * the start, stop and dialog buttons, and aircraft frames. The combo first holds only the mission
 * near the aircraft, and Ctrl+D toggles the others in. Each loaded mission writes a flight-plan
 * file into a per-user folder, which the tests read and MissionFiles deletes. The flying tests
 * record task states, previous-task texts and synthesized speech, and check that dialogs hold a
 * task and that stop, next and previous empty the speech queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Core;
using IxveRia;
using Newtonsoft.Json.Linq;
using Windows.Media.SpeechSynthesis;
using Xunit;
using S = Phrases.Strings;

namespace Tests
{
    /// <summary>Missions (jobs 15-20), from files written into the application folder, flown through the stand-in.</summary>
    public class MissionTests
    {
        [Fact]
        public void NearbyMissionsFillTheComboAndEachLoadedMissionGetsAFlightPlan()
        {
            using (MissionFiles f = new MissionFiles())
            {
                // A plan file with "old" in it is put where Far's plan goes before the program
                // starts. The assert further down shows it is overwritten.
                string stale = f.Plan("Far");
                Directory.CreateDirectory(MissionFiles.PlanFolder);
                File.WriteAllText(stale, "old");
                using (Harness h = Started())
                {
                    // Only the near mission is listed at first, after the bk() entry.
                    Assert.Equal(new[] { S.bk(), "Near one" }, ComboTexts(h));
                    Key(h, Keys.D);
                    Assert.Equal(new[] { S.bk(), "Far", "Near one" }, ComboTexts(h));
                    // The listed task types match the Far mission's six task classes, in file
                    // order.
                    Assert.Equal(new[] { typeof(MissionTaskTakeoffJ), typeof(MissionTaskWinchRescueJ), typeof(MissionTaskOverflyJ), typeof(MissionTaskArrivalJ), typeof(MissionTaskSearchJ), typeof(MissionTaskLandJ) },
                        h.Form.MissionSource.GetAllMissions()[0].Tasks.Select(t => t.GetType()));
                    // A second Ctrl+D hides the far mission again.
                    Key(h, Keys.D);
                    Assert.Equal(new[] { S.bk(), "Near one" }, ComboTexts(h));
                    // Moving the aircraft to FarLat switches which mission is near: Far is listed
                    // and Near one drops out.
                    h.Frame(Harness.State(MissionFiles.FarLat, MissionFiles.Lon));
                    Assert.Equal(new[] { S.bk(), "Far" }, ComboTexts(h));

                    string near = File.ReadAllText(f.Plan("Near one"));
                    Assert.Contains(S.ek() + "AAAAA" + S.eL(), near);
                    Assert.Contains(S.ep() + "BBBBB" + S.eQ(), near);
                    // AAAAA's position, 47.0 and 8.0, appears in the plan formatted through eZ()
                    // as 47, 0, 0 and 8, 0, 0.
                    Assert.Contains(S.el() + string.Format(S.eZ(), S.ex(), 47, 0, 0) + S.BW() + string.Format(S.eZ(), S.ey(), 8, 0, 0) + S.BW(), near);
                    Assert.Contains(S.ek() + "CCCCC" + S.eL(), File.ReadAllText(stale));
                    // The mission whose only task names an unknown class gets no plan. Neither
                    // does the mission in the file written under developer "d".
                    Assert.False(File.Exists(f.Plan("Bad")));
                    Assert.False(File.Exists(f.Plan("Skipped", "d")));
                }
            }
        }

        [Fact]
        public void BadFilesAndEntriesAreSkippedAndNothingLoadsWithoutALicence()
        {
            using (MissionFiles f = new MissionFiles())
            {
                // Three broken files: one without the waypoint array, one with every CCCCC
                // lower-cased, and one that is not valid JSON.
                JObject noWaypoints = MissionFiles.Json("Lost");
                noWaypoints.Remove(S.Fd());
                f.Write("ab" + S.cX() + "1.json", noWaypoints.ToString());
                f.Write("ab" + S.cX() + "2.json", MissionFiles.Json("Bad id").ToString().Replace("CCCCC", "ccccc"));
                f.Write("ab" + S.cX() + "3.json", "{ [");
                using (Harness h = Started())
                {
                    Key(h, Keys.D);
                    // The broken files add nothing to the list, but the good file still loads.
                    Assert.Equal(new[] { S.bk(), "Far", "Near one" }, ComboTexts(h));
                    // The task-class file also holds an entry with no ID. The fa() class is still
                    // found by its ID.
                    Assert.Equal(S.fa(), h.Form.TaskLoader.FindTaskClass(S.fa()).ID);
                }
                // Without a licence, no missions load even though the files are present.
                using (Harness h = new Harness(licensed: false))
                {
                    Assert.Empty(h.Form.MissionSource.GetAllMissions());
                }
            }
        }

        [Fact]
        public void StartedMissionIsFlownThroughTakeoffAndLandingWithItsDialogsSpoken()
        {
            using (MissionFiles f = new MissionFiles())
            using (Harness h = Started())
            {
                Key(h, Keys.D);
                Start(h, "Near one");
                MissionRunner run = h.Form.MissionRunner;
                // The current and next tasks' waypoint IDs are eZ-style formats of 1 and 2,
                // numbered by their order in the mission.
                Assert.Equal(string.Format(S.Ey(), 1), run.GetCurrentTask().Waypoint.FSUserWaypointID);
                Assert.Equal(string.Format(S.Ey(), 2), run.GetCurrentTask().NextTask.Waypoint.FSUserWaypointID);
                Assert.False(h.Get<Button>("startButton").Enabled);
                Assert.True(h.Get<Button>("stopButton").Enabled);

                List<string> states = new List<string>(), previous = new List<string>();
                // Sends one frame, then records the current and previous task texts each time they
                // change.
                Action<Form1.FullState> fly = s =>
                {
                    h.Frame(s);
                    string c = h.Get<TextBox>("currentTaskTextBox").Text, p = h.Get<TextBox>("previousTaskTextBox").Text;
                    if (states.LastOrDefault() != c) states.Add(c);
                    if (previous.LastOrDefault() != p) previous.Add(p);
                };
                Form1.FullState st = Harness.State(MissionFiles.NearLat, MissionFiles.Lon);
                fly(st);
                Assert.Contains(S.Fz() + S.FX() + "AAAAA", h.Get<TextBox>("missionStatusTextBox").Text);
                st.OnGround = 0;
                // Airborne and moving north in 21 frames of 0.005° (about 556 m each), from
                // NearLat up to LandLat, where the last frame lands at 47.1.
                for (int i = 0; i <= 20; i++)
                {
                    st.Latitude = MissionFiles.NearLat + i * 0.005;
                    fly(st);
                }
                st.OnGround = 1;
                // Grounded at the landing waypoint, frames continue until the runner stops.
                Assert.True(h.WaitFor(() => { fly(st); return !run.IsActive(); }));

                Assert.Equal(new[] { S.gd(), S.GM(), S.fC(), S.Gs(), S.GV(), S.co() }, states);
                Assert.Equal(new[] { S.co(), S.Fz(), S.gf(), S.Gl(), S.co() }, previous);
                Assert.Equal(S.Fi(), h.Get<TextBox>("missionStatusTextBox").Text);
                // Spoken lines in order. The briefing's "two" and "three" lack the GD() prefix and
                // are not matched. "never" belongs to the dialog whose pattern asks for a
                // HospitalHeliport waypoint, and the assert below fails if it is spoken.
                string[] lines = { "brief", "one", "lift", "away", "near", "over", "down", "end" };
                string[] spoken = lines.Append("never").Select(l => S.HC() + l + S.Hc()).ToArray();
                // Speech runs in the background, so the test waits up to 30 s for all eight lines.
                Assert.True(h.WaitFor(() => SpeechSynthesizer.Synthesized.Count(r => spoken.Any(r.Text.EndsWith)) >= lines.Length, 30000));
                Assert.Equal(spoken.Take(lines.Length), SpeechSynthesizer.Synthesized.Select(r => spoken.FirstOrDefault(r.Text.EndsWith)).Where(l => l != null));
            }
        }

        [Fact]
        public void DialogShownByACommandHoldsTheTaskUntilTheDialogButton()
        {
            using (MissionFiles f = new MissionFiles())
            using (Harness h = Started())
            {
                Start(h, "Near one");
                MissionRunner run = h.Form.MissionRunner;
                VoiceAnnouncer voice = h.Form.GetVoiceAnnouncer;
                // The takeoff task answers an acknowledged dialog once and goes on waiting for takeoff.
                Form1.FullState ground = Harness.State(MissionFiles.NearLat, MissionFiles.Lon);
                Command(h, S.am(), S.ge());
                h.Frame(ground);
                // True means the dialog button was enabled when it was clicked.
                Assert.True(h.Click("dialogButton"));
                h.Frame(ground);
                // The queue is cleared and allowed to go idle, so the next frame can show that
                // nothing new is queued.
                voice.ClearQueue();
                Assert.True(h.WaitFor(() => !voice.IsBusy, 10000));
                h.Frame(ground);
                Assert.False(voice.IsBusy);
                Assert.Equal(S.gd(), run.GetCurrentTask().GetStateInfo());

                Key(h, Keys.N);
                // 0.04° south of the landing waypoint, about 4.4 km out.
                Form1.FullState st = Harness.State(MissionFiles.LandLat - 0.04, MissionFiles.Lon);
                st.OnGround = 0;
                h.Frame(st);
                h.Frame(st);
                Assert.Equal(S.fC(), run.GetCurrentTask().GetStateInfo());

                // Showing the Gt() dialog puts its text on the button and keeps the task in the
                // fC() state.
                Command(h, S.am(), S.Gt());
                h.Frame(st);
                Button dialog = h.Get<Button>("dialogButton");
                Assert.Equal(S.Gt(), dialog.Text);
                Assert.Equal(S.fC(), run.GetCurrentTask().GetStateInfo());
                // Acknowledging a different dialog ID leaves the shown dialog active.
                Command(h, S.an(), "other");
                Assert.NotNull(run.ActiveDialog);

                // Only the button click lets the task move on to Gs().
                Assert.True(h.Click("dialogButton"));
                h.Frame(st);
                Assert.Equal(S.Gs(), run.GetCurrentTask().GetStateInfo());
                // Acknowledging Gt() by command disables the button and resets its text to cJ().
                Command(h, S.an(), S.Gt());
                h.Frame(st);
                Assert.False(dialog.Enabled);
                Assert.Equal(S.cJ(), dialog.Text);
            }
        }

        [Fact]
        public void LandingAsTheFirstTaskKeepsItsArrivalDistance()
        {
            using (MissionFiles f = new MissionFiles())
            {
                JObject first = MissionFiles.Json("x");
                // A mission whose only task is the landing task, at BBBBB.
                first[S.Ff()] = new JArray(new JObject { ["Name"] = "Land first", ["Tasks"] = new JArray(MissionFiles.Task("down", "BBBBB", S.fa())) });
                f.Write("de" + S.cX() + "c.json", first.ToString());
                using (Harness h = Started())
                {
                    Key(h, Keys.D);
                    Start(h, "Land first");
                    // About 4.4 km short of BBBBB. The first airborne frame already puts the task
                    // in the fC() state.
                    Form1.FullState st = Harness.State(MissionFiles.LandLat - 0.04, MissionFiles.Lon);
                    st.OnGround = 0;
                    h.Frame(st);
                    Assert.Equal(S.fC(), h.Form.MissionRunner.GetCurrentTask().GetStateInfo());
                }
                // Deleted here because MissionFiles.Dispose removes only the Near one and Far
                // plans.
                File.Delete(f.Plan("Land first"));
            }
        }

        [Fact]
        public void StopAndTheNextAndPreviousKeysClearTheSpeechQueue()
        {
            using (MissionFiles f = new MissionFiles())
            using (Harness h = Started())
            {
                MissionRunner run = h.Form.MissionRunner;
                VoiceAnnouncer voice = h.Form.GetVoiceAnnouncer;
                Start(h, "Near one");
                // Starting a mission queues speech, such as the briefing.
                Assert.True(voice.HasPending);
                Key(h, Keys.N);
                Assert.False(voice.HasPending);
                Assert.Equal(S.GM(), run.GetCurrentTask().GetStateInfo());
                // Two Ctrl+P presses reach the first task, which has no previous task. Two Ctrl+N
                // presses then run past the second and last task and end the mission.
                Key(h, Keys.P);
                Key(h, Keys.P);
                Assert.Equal(S.En(), run.GetCurrentTask().GetStateInfo());
                Assert.Null(run.GetCurrentTask().PrevTask);
                Key(h, Keys.N);
                Key(h, Keys.N);
                Assert.False(run.IsActive());
                Assert.Equal(S.Fi(), run.GetStatusText());

                Start(h, "Near one");
                Assert.True(voice.HasPending);
                // Stopping empties the queue and ends the run. The next frame enables Start again
                // and resets the status text.
                Assert.True(h.Click("stopButton"));
                Assert.False(voice.HasPending);
                Assert.False(run.IsActive());
                h.Frame(Harness.State(MissionFiles.NearLat, MissionFiles.Lon));
                Assert.True(h.Get<Button>("startButton").Enabled);
                Assert.Equal(S.e(), h.Get<TextBox>("missionStatusTextBox").Text);
            }
        }

        /// <summary>Behind the checks, the window shown (Load's part after the checks has run, so Load is
        /// not run again), the aircraft held still at the near start.</summary>
        static Harness Started()
        {
            // Sends frames at the near start for 1.2 s of wall-clock time. Each frame pumps for
            // about 20 ms, so this is at most about 60 frames.
            Harness h = new Harness();
            h.Show();
            DateTime end = DateTime.Now.AddSeconds(1.2);
            while (DateTime.Now < end)
            {
                h.Frame(Harness.State(MissionFiles.NearLat, MissionFiles.Lon));
            }
            return h;
        }

        static string[] ComboTexts(Harness h) => h.Get<ComboBox>("missionComboBox").Items.Cast<ComboItemMissionDef>().Select(c => c.Text).ToArray();

        static void Start(Harness h, string mission)
        {
            ComboBox combo = h.Get<ComboBox>("missionComboBox");
            // The combo is bound by Index, so the item is chosen by its text and selected through
            // SelectedValue.
            combo.SelectedValue = combo.Items.Cast<ComboItemMissionDef>().First(c => c.Text == mission).Index;
            h.Frame(Harness.State(MissionFiles.NearLat, MissionFiles.Lon));
            // Start must be enabled, and the run must be active once it is clicked.
            Assert.True(h.Click("startButton"));
            Assert.True(h.Form.MissionRunner.IsActive());
            h.Frame(Harness.State(MissionFiles.NearLat, MissionFiles.Lon));
        }

        /// <summary>
        /// Goes straight to the KeyDown handler with Ctrl held.
        /// </summary>
        static void Key(Harness h, Keys key) => h.Call("Form1_KeyDown", h.Form, new KeyEventArgs(Keys.Control | key));

        /// <summary>A template command, handed to RunCommand: with the stand-in names no placeholder passes both
        /// its prefix test (v()/W()) and the command's (am()/an()).</summary>
        static void Command(Harness h, string kind, string argument)
        {
            // An empty template whose presenter has no lines and is tied to the current task. It
            // serves only to reach the private RunCommand.
            TextTemplate t = new TextTemplate(S.e(), new DialogPresenter(new string[0], h.Form.MissionRunner.GetCurrentTask()));
            typeof(TextTemplate).GetMethod("RunCommand", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(t, new object[] { kind + S.ap() + argument + S.aQ() });
        }
    }

    /// <summary>Writes the task-class file and the mission folder into the application folder, and removes them.</summary>
    public sealed class MissionFiles : IDisposable
    {
        /// <summary>
        /// LandLat is 0.1° north of NearLat: 0.1 × 111132 ≈ 11113 m, about 6 NM. FarLat is another
        /// 0.1° beyond.
        /// </summary>
        public const double NearLat = 47.0, LandLat = 47.1, FarLat = 47.2, Lon = 8.0;
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string TaskFile = Path.Combine(Dir, S.FO());
        static readonly string Folder = Path.Combine(Dir, S.Dc());
        /// <summary>
        /// The folder that plan files are written to and deleted from.
        /// </summary>
        public static readonly string PlanFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), S.ET(), S.ef());

        public MissionFiles()
        {
            // Two voices are installed, and the record of synthesized text is cleared so speech
            // checks see only this test's lines.
            SpeechSynthesizer.InstallVoices(new VoiceInformation("m", S.HA() + "1", VoiceGender.Male), new VoiceInformation("f", S.HA() + "2", VoiceGender.Female));
            SpeechSynthesizer.ClearSynthesized();
            // Task classes: takeoff with three dialogs, an entry with no ID, landing with
            // properties and one dialog, and four classes with no dialogs.
            JArray classes = new JArray(
                new JObject { ["ID"] = S.Fz(), ["Properties"] = new JArray(S.gF() + ": 0.5"), ["Dialogs"] = new JArray(
                    Dialog(S.ga(), null, "one"), Dialog(S.gb(), "Location", "lift"), Dialog(S.gb(), "HospitalHeliport", "never")) },
                new JObject { ["Properties"] = new JArray() },
                new JObject { ["ID"] = S.fa(), ["Properties"] = new JArray(S.Gn() + ": 3", S.GT() + ": 1", S.Gu() + ": 0.5", S.Gm() + ": 1"), ["Dialogs"] = new JArray(
                    Dialog(S.GR(), null, "down")) },
                new JObject { ["ID"] = S.fB(), ["Dialogs"] = new JArray() }, new JObject { ["ID"] = S.fb(), ["Dialogs"] = new JArray() },
                new JObject { ["ID"] = S.fC(), ["Dialogs"] = new JArray() }, new JObject { ["ID"] = S.fc(), ["Dialogs"] = new JArray() });
            System.IO.File.WriteAllText(TaskFile, new JObject { [S.Fp()] = classes }.ToString());
            Directory.CreateDirectory(Folder);
            Write("de" + S.cX() + "a.json", Json("Near one").ToString());
            // Written under developer "d" rather than "de".
            Write("d" + S.cX() + "b.json", Json("Skipped").ToString());
        }

        public void Write(string name, string text) => System.IO.File.WriteAllText(Path.Combine(Folder, name), text);

        /// <summary>
        /// Spaces become dashes and the whole name is lower-cased. "Near one" becomes ("de" + cX()
        /// + "near-one" + eG()) in lower case.
        /// </summary>
        public string Plan(string mission, string developer = "de") => Path.Combine(PlanFolder, (developer + S.cX() + mission.Replace(' ', '-') + S.eG()).ToLower());

        /// <summary>
        /// A null type leaves Patterns null, so the variant has no waypoint-type pattern.
        /// </summary>
        static JObject Dialog(string id, string type, string line) => new JObject { ["ID"] = id, ["Variants"] = new JArray(new JObject {
            ["Patterns"] = type == null ? null : new JArray(new JObject { ["WaypointType"] = type }), ["Lines"] = new JArray(S.GD() + ": " + line) }) };

        static JObject Wp(string id, double lat) => new JObject { ["WaypointType"] = "Location", ["Lat"] = lat, ["Lon"] = Lon, ["ID"] = id, ["Name"] = id, ["RadioType"] = "None" };

        /// <summary>
        /// The class ID is written both under fA() and under TaskClassID.
        /// </summary>
        internal static JObject Task(string id, string wp, string cls) => new JObject { ["ID"] = id, [S.fA()] = cls, ["TaskClassID"] = cls, ["WaypointID"] = wp };

        /// <summary>
        /// A distance trigger measured from or to a waypoint, tied to the task "up" having
        /// completed.
        /// </summary>
        static JObject Trigger(string wp, string reference, double value, string line) => new JObject { ["ID"] = line, ["Lines"] = new JArray(S.Gd() + ": " + line),
            ["Trigger"] = new JObject { ["Type"] = "Distance", ["WaypointID"] = wp, ["Reference"] = reference, ["Value"] = value, ["CompletedTaskID"] = "up" } };

        /// <summary>A mission file: the named mission near the start (takeoff, landing 6 NM north), one far away, one of an unknown task class.</summary>
        public static JObject Json(string name)
        {
            JObject land = Task("down", "BBBBB", S.fa());
            // The landing task appends "end" to the GR() dialog and replaces the Gq() dialog's
            // lines with "over".
            land["DialogMods"] = new JArray(new JObject { ["ID"] = S.GR(), ["AppendLines"] = new JArray(S.Gd() + ": end") },
                new JObject { ["ID"] = S.Gq(), ["ReplaceLines"] = new JArray(S.Gd() + ": over") });
            // Three missions: the named one with takeoff, landing, briefing and two
            // distance-triggered lines; Far, with six tasks; and Bad, whose single task names a
            // class formed by joining two IDs.
            return new JObject
            {
                [S.Fd()] = new JArray(Wp("AAAAA", NearLat), Wp("BBBBB", LandLat), Wp("CCCCC", FarLat)),
                [S.Ff()] = new JArray(
                    new JObject { ["Name"] = name, ["Briefing"] = new JArray(S.GD() + ": brief", "two", "three"), ["Tasks"] = new JArray(Task("up", "AAAAA", S.Fz()), land),
                        ["TriggeredDialogs"] = new JArray(Trigger("AAAAA", "FromWaypoint", 1, "away"), Trigger("BBBBB", "ToWaypoint", 2, "near")) },
                    new JObject { ["Name"] = "Far", ["Tasks"] = new JArray(Task("up", "CCCCC", S.Fz()), Task("w", "CCCCC", S.fB()),
                        Task("o", "BBBBB", S.fb()), Task("a", "BBBBB", S.fC()), Task("s", "BBBBB", S.fc()), Task("down", "BBBBB", S.fa())) },
                    new JObject { ["Name"] = "Bad", ["Tasks"] = new JArray(Task("up", "AAAAA", S.Fz() + S.fa())) }),
            };
        }

        public void Dispose()
        {
            System.IO.File.Delete(TaskFile);
            Directory.Delete(Folder, true);
            // Only the Near one and Far plans are removed. Tests that create other plans delete
            // them themselves.
            System.IO.File.Delete(Plan("Near one"));
            System.IO.File.Delete(Plan("Far"));
        }
    }
}
