/*
 * Exercises Form1 through a Harness, which builds the form, delivers simulator frames and reads
 * private members by name. The tests check connection status: the simulator panel turns from
 * Tomato to Lime on connect, and frames update OwnAircraft, except while DataBusy is set, when
 * they are counted as skipped. After Simulator.Quit the connection is dropped and connectTimer
 * keeps retrying until the simulator runs again. Ctrl+D toggles the details panel, which also
 * changes verbose logging, the form size and several loaded collections.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Core;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace Tests
{
    public class StatusTests
    {
        [Fact]
        public void ConnectsAndAFrameReachesTheOwnAircraft()
        {
            using (TempLog log = new TempLog())
            using (Harness h = new Harness(connect: false))
            {
                // This count is compared again after two frames, so any error logged while
                // registering or handling them fails the test.
                int lines = log.Lines;
                Assert.Equal(Color.Tomato, h.Get<Panel>("simStatusPanel").BackColor);
                // The harness was built with connect: false, so the panel is still Tomato above;
                // WaitFor polls until a connection exists and reports the expected version.
                Assert.True(h.WaitFor(() => h.Form.Connection != null && h.Form.SimVersion == Simulator.VersionMajor), "no connection");
                Assert.Equal(Color.Lime, h.Get<Panel>("simStatusPanel").BackColor);

                Form1.FullState state = Harness.State(47.5, 8.5, 400);
                // Speed and heading get distinct values so each field can be traced from the frame
                // to OwnAircraft.
                state.Speed = 0.3;
                state.Heading = 123;
                h.Frame(state);
                Assert.Equal(47.5, h.Form.OwnAircraft.Position.GetLatitude());
                Assert.Equal(8.5, h.Form.OwnAircraft.Position.GetLongitude());
                Assert.Equal(123, h.Form.OwnAircraft.Position.GetHeading());
                Assert.Equal(0.3, h.Form.OwnAircraft.Speed);
                Assert.True(h.Form.IsOwnAircraftReady);
                // The radio button text follows the ground state: it reads ch() after this frame
                // and cH() once OnGround is 0.
                Assert.Equal(Phrases.Strings.ch(), h.Get<RadioButton>("currentAltitudeRadioButton").Text);
                // The marshaller panel stays Tomato even though the simulator is connected.
                Assert.Equal(Color.Tomato, h.Get<Panel>("marshallerStatusPanel").BackColor);

                state.OnGround = 0;
                h.Frame(state);
                Assert.False(h.Form.OwnAircraft.OnGround);
                Assert.Equal(Phrases.Strings.cH(), h.Get<RadioButton>("currentAltitudeRadioButton").Text);
                // registering (OnRecvOpen) and handling plain frames logged no error
                Assert.Equal(lines, log.Lines);

                // a frame that comes while one is in hand is skipped and counted
                h.Form.DataBusy = true;
                // A frame at 1, 2 while DataBusy is set is dropped: the skip count becomes 1 and
                // latitude stays 47.5.
                h.Frame(Harness.State(1, 2));
                h.Form.DataBusy = false;
                Assert.Equal(1u, h.Get<uint>("skippedDataCount"));
                Assert.Equal(47.5, h.Form.OwnAircraft.Position.GetLatitude());
            }
        }

        [Fact]
        public void QuitDisconnectsAndTheTimerReconnects()
        {
            using (Harness h = new Harness())
            {
                // The first connection is kept so the reconnect can be shown to create a new
                // object.
                SimConnect first = h.Form.Connection;
                Simulator.Quit();
                // Losing the connection turns the panel Tomato, disables spawning and starts the
                // retry timer.
                Assert.True(h.WaitFor(() => h.Form.Connection == null));
                Assert.Equal(Color.Tomato, h.Get<Panel>("simStatusPanel").BackColor);
                Assert.False(h.Get<Button>("spawnButton").Enabled);
                Assert.True(h.Get<Timer>("connectTimer").Enabled);

                // while the simulator is down the ticks fail quietly and keep trying
                h.Pump(1300);
                Assert.Null(h.Form.Connection);

                // Once the simulator runs, a timer tick connects and the timer is switched off.
                Simulator.Running = true;
                Assert.True(h.WaitFor(() => h.Form.Connection != null, 3000), "no reconnection");
                Assert.NotSame(first, h.Form.Connection);
                Assert.False(h.Get<Timer>("connectTimer").Enabled);
                h.Pump(50);
                h.Frame(Harness.State(10, 20));
                Assert.Equal(10, h.Form.OwnAircraft.Position.GetLatitude());
                Assert.Equal(Color.Lime, h.Get<Panel>("simStatusPanel").BackColor);
            }
        }

        [Fact]
        public void CtrlDShowsAndHidesTheDetailsPanel()
        {
            using (Harness h = new Harness())
            {
                // The form is shown so its size is real; the compact size is compared after the
                // second toggle.
                h.Show();
                Size compact = h.Form.Size;
                Panel panel = h.Get<Panel>("detailsPanel");
                // A placement and the current missions and task classes are captured, so the
                // toggle can be shown to empty the placements and replace both objects.
                h.Form.Placements.Add(AircraftTrack.FromPlacing(new MarshPlacingJ(), h.Form));
                object missions = h.Form.MissionSource.GetAllMissions();
                FieldInfo taskClasses = typeof(MissionTaskLoader).GetField("TaskClasses", BindingFlags.Instance | BindingFlags.NonPublic);
                object classes = taskClasses.GetValue(h.Form.TaskLoader);

                h.Call("Form1_KeyDown", h.Form, new KeyEventArgs(Keys.Control | Keys.D));
                Assert.True(h.Form.IsPanelVisible);
                Assert.True(h.Form.VerboseLogging);
                Assert.Empty(h.Form.Placements);
                Assert.NotSame(missions, h.Form.MissionSource.GetAllMissions());
                Assert.NotSame(classes, taskClasses.GetValue(h.Form.TaskLoader));
                Assert.Equal(panel.Width, h.Form.ClientSize.Width);
                Assert.Equal(panel.Top + panel.Height, h.Form.ClientSize.Height);

                // its values follow the frames
                TextBox heading = h.Get<TextBox>("headingTextBox");
                // The box is emptied so that only the next frame can fill it; 123.0 is formatted
                // as a double.
                heading.Text = "";
                Form1.FullState state = Harness.State(47.5, 8.5, 400);
                state.Heading = 123;
                h.Frame(state);
                Assert.Equal(string.Format(Phrases.Strings.cK(), 123.0), heading.Text);

                // A second Ctrl+D hides the panel, turns verbose logging off and restores the
                // compact size.
                h.Call("Form1_KeyDown", h.Form, new KeyEventArgs(Keys.Control | Keys.D));
                Assert.False(h.Form.IsPanelVisible);
                Assert.False(h.Form.VerboseLogging);
                Assert.Equal(compact, h.Form.Size);
            }
        }
    }
}
