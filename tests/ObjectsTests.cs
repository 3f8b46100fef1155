/*
 * Drives the main form through its combo boxes, check box and up-down controls, then checks the
 * objects that appear in, move in and leave the simulator's object list. Most tests open a
 * Harness, place a marshaller at 47.5, 8.5 with Crew.Place, and change one control. They then poll
 * with Crew.Until until the expected titled objects exist and check positions and headings to
 * seven decimal places. The Crew helpers own the frame loop: Run steps a fixed number of frames,
 * Until stops early once a condition holds, and Titled filters Simulator.Objects by title in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using App.SimObjects;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;
using S = Phrases.Strings;

namespace Tests
{
    /// <summary>Jobs 9-13: the objects placed around a marshaller, through Form1 and the simulator stand-in.</summary>
    public class ObjectsTests
    {
        [Fact]
        public void ModelComboReplacesTheMarshallerObject()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                // Keeps the first marshaller's object id so the wait below can prove the old
                // object is gone from the simulator, not only that a new one exists.
                uint old = Crew.Place(h, s).ObjectId;
                h.Get<ComboBox>("modelComboBox").SelectedValue = S.bC();
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.bC()).Count == 1 && Simulator.Find(old) == null));
                Assert.Empty(Crew.Titled(S.bA()));
                // 0.0000720 degrees of latitude is about 8 m, the radius north of the spot, so the
                // replacement stands where the first one did.
                Assert.Equal(47.5000720, Crew.Titled(S.bC())[0].Position.Latitude, 7);
            }
        }

        [Fact]
        public void MarkerComboRingsTheSpotAndNoneRemovesTheRing()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                Crew.Place(h, s);
                ComboBox markers = h.Get<ComboBox>("markerComboBox");
                markers.SelectedValue = S.bl();
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.GI()).Count == 5));
                // Marshaller heading 180: the first marker lies 5.944 m (radius 8) north of the spot, facing 180;
                // the others turn by 45, 135, 225 and 315 degrees.
                List<SimObject> ring = Crew.Titled(S.GI());
                // 0.0000535 degrees is the 5.944 m offset north of 47.5; longitude stays at 8.5
                // because the first marker lies straight north.
                Assert.Equal(47.5000535, ring[0].Position.Latitude, 7);
                Assert.Equal(8.5, ring[0].Position.Longitude, 7);
                // 180 plus 45, 135, 225 and 315, wrapped past 360, gives 225, 315, 45 and 135, in
                // the order the objects were created.
                Assert.Equal(new double[] { 180, 225, 315, 45, 135 }, ring.Select(o => o.Position.Heading));
                markers.SelectedValue = S.bL();
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.GI()).Count == 0));
            }
        }

        [Fact]
        public void RingIsOneMarkerWithoutSignatureAndItsReadyKindWaitsUntilNotReady()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                Crew.Place(h, s);
                // The signature is changed after placing, so the marker choice below runs with
                // S.e() as its value.
                h.Form.Signature = S.e();
                h.Get<ComboBox>("markerComboBox").SelectedValue = S.bm();
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.Gj()).Count == 1));
                // Ten more frames of 30 ms show the single object is not created again.
                Crew.Run(h, s, 10, 30);
                Assert.Single(Crew.Titled(S.Gj()));
                h.Get<ComboBox>("markerComboBox").SelectedValue = S.bM();
                // With S.bM() the object is taken down while the state reports ready and stays
                // absent for ten frames; setting Ready to 0 brings it back.
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.Gj()).Count == 0));
                Crew.Run(h, s, 10, 30);
                Assert.Empty(Crew.Titled(S.Gj()));
                s.Ready = 0;
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.Gj()).Count == 1));
            }
        }

        [Fact]
        public void LightTrailsTheMarshallerWhileNotReadyAndFollowsItsTurn()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                Crew.Place(h, s);
                h.Get<ComboBox>("lightComboBox").SelectedValue = S.bP();
                // While the state reports ready, ten frames create no light.
                Crew.Run(h, s, 10, 30);
                Assert.Empty(Crew.Titled(S.GH()));
                s.Ready = 0;
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.GH()).Count == 1));
                // Heading 180: 4 m south of the spot, facing 0.
                SimObject light = Crew.Titled(S.GH())[0];
                // 0.0000360 degrees south of 47.5 is the 4 m offset.
                Assert.Equal(47.4999640, light.Position.Latitude, 7);
                Assert.Equal(0, light.Position.Heading);
                // The wait below reads the same SimObject reference, so locking the heading to 90
                // must move the existing light rather than make a new one.
                Crew.Lock(h, s, 90);
                // At latitude 47.5 one degree of longitude is about 75,100 m, so 4 m east is
                // 0.0000533 degrees; the light returns to the spot's latitude and turns to face
                // 270.
                Assert.True(Crew.Until(h, s, () => Math.Abs(light.Position.Longitude - 8.5000533) < 1e-7));
                Assert.Equal(47.5, light.Position.Latitude, 7);
                Assert.Equal(270, light.Position.Heading);
                h.Get<ComboBox>("lightComboBox").SelectedValue = S.bL();
                Assert.True(Crew.Until(h, s, () => !light.Alive));
            }
        }

        [Fact]
        public void SignalComboMakesTheGuidanceObjectAfterTheCooldown()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                Crew.Place(h, s);
                ComboBox signals = h.Get<ComboBox>("signalComboBox");
                signals.SelectedValue = S.bQ();
                // One frame after the choice leaves no S.Hs() object; it appears only within the
                // following polled frames.
                Crew.Run(h, s);
                Assert.Empty(Crew.Titled(S.Hs()));
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.Hs()).Count == 1));
                Assert.Equal(47.5, Crew.Titled(S.Hs())[0].Position.Latitude, 7);
                signals.SelectedValue = S.bq();
                // Switching to S.bq() must both remove the S.Hs() object and create an S.HT() one;
                // the wait needs both.
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.HT()).Count == 1 && Crew.Titled(S.Hs()).Count == 0));
                // 90 degrees right of the marshaller's heading 180, 5.944 + 3 m from the spot: due east.
                SimObject marker = Crew.Titled(S.HT())[0];
                // 8.944 m east at about 75,100 m per degree of longitude gives 0.0001191 degrees.
                Assert.Equal(8.5001191, marker.Position.Longitude, 7);
                Assert.Equal(270, marker.Position.Heading);
                signals.SelectedValue = S.bL();
                Assert.True(Crew.Until(h, s, () => !marker.Alive));
            }
        }

        [Fact]
        public void PlacementSignalMakesABeaconWithoutAMarshaller()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, S.Dc());
            string file = Path.Combine(dir, "objects-signal.json");
            Directory.CreateDirectory(dir);
            // Both entries lie 0.072 degrees (about 8 km) from the aircraft, one north and one
            // south. Each has only a position and a signal.
            File.WriteAllText(file, "{\"" + S.Dc() + "\":[{\"Lat\":47.572,\"Lon\":8.5,\"Signal\":\"" + S.bQ() + "\"},{\"Lat\":47.428,\"Lon\":8.5,\"Signal\":\"" + S.bq() + "\"}]}");
            try
            {
                using (Harness h = new Harness())
                {
                    Form1.FullState s = Harness.State(47.5, 8.5);
                    // Place is not called: the file is written before the harness starts, so the
                    // object comes from the placement alone.
                    Assert.True(Crew.Until(h, s, () => Crew.Titled(S.Hs()).Count == 1));
                    // After five more frames there is still one S.Hs() object at the north entry's
                    // latitude, nothing for the south entry's S.bq() signal, and no marshaller.
                    Crew.Run(h, s, 5);
                    Assert.Equal(47.572, Crew.Titled(S.Hs()).Single().Position.Latitude, 7);
                    Assert.Empty(Crew.Titled(S.HT()));
                    Assert.Null(h.Form.CurrentMarshaller);
                }
            }
            finally
            {
                // Only the file is deleted; the folder stays even if CreateDirectory made it.
                File.Delete(file);
            }
        }

        [Fact]
        public void GlidePathChainFollowsTheApproachAngleAndStep()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                Crew.Place(h, s);
                h.Get<CheckBox>("glidePathCheckBox").Checked = true;
                // At the 12 degree starting angle the chain has eight objects.
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.HG()).Count == 8));
                // At 12 degrees: from the projected point 4.705 m north of the spot, 60 m south and 60 tan 12 m up.
                SimObject first = Crew.Titled(S.HG())[0];
                Assert.Equal(47.4995024, first.Position.Latitude, 7);
                Assert.Equal(41.84, first.Position.Altitude, 2);
                // OnGround 0 shows the chain points are placed in the air, not on the ground.
                Assert.Equal(0u, first.Position.OnGround);
                h.Get<NumericUpDown>("approachAngleUpDown").Value = 20;
                // Raising the angle to 20 rebuilds the chain: the old first object must die, and
                // five objects remain.
                Assert.True(Crew.Until(h, s, () => !first.Alive && Crew.Titled(S.HG()).Count == 5));
                first = Crew.Titled(S.HG())[0];
                // The step size also rebuilds the chain, checked again through the old first
                // object's Alive flag.
                h.Get<NumericUpDown>("stepSizeUpDown").Value = 4;
                Assert.True(Crew.Until(h, s, () => !first.Alive && Crew.Titled(S.HG()).Count == 5));
                h.Get<CheckBox>("glidePathCheckBox").Checked = false;
                Assert.True(Crew.Until(h, s, () => Crew.Titled(S.HG()).Count == 0));
            }
        }
    }

    /// <summary>The simulator side and the user's steps the tests share.</summary>
    internal static class Crew
    {
        /// <summary>
        /// Steps the harness frames times and sleeps sleep milliseconds after each step, so waits
        /// measured in real time in the form can pass.
        /// </summary>
        public static void Run(Harness h, Form1.FullState s, int frames = 1, int sleep = 0)
        {
            for (int i = 0; i < frames; i++)
            {
                h.Step(s);
                Thread.Sleep(sleep);
            }
        }

        /// <summary>
        /// Checks done before each frame and steps one 30 ms frame while it is false, for at most
        /// frames attempts (60 × 30 ms, about 1.8 s). The final done() call gives the result, so a
        /// condition met on the last frame still passes.
        /// </summary>
        public static bool Until(Harness h, Form1.FullState s, Func<bool> done, int frames = 60)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                Run(h, s, 1, 30);
            }
            return done();
        }

        /// <summary>
        /// Builds a new list in Simulator.Objects order, so index 0 is the earliest remaining
        /// object with that title.
        /// </summary>
        public static List<SimObject> Titled(string title) => Simulator.Objects.Where(o => o.Title == title).ToList();

        public static Form1.PlaneState Sent => (Form1.PlaneState)Simulator.User.Written[(uint)Form1.DataDefinition.SecondaryState];

        /// <summary>Heading lock button, then the locked value.</summary>
        public static void Lock(Harness h, Form1.FullState s, int heading)
        {
            // A frame runs between the click and setting the locked value.
            h.Click("headingLockButton");
            Run(h, s);
            h.Get<NumericUpDown>("lockedHeadingUpDown").Value = heading;
        }

        /// <summary>
        /// Shows the window as the user has it. Its start has run behind the checks, so the Load handler that
        /// runs them is taken off first; the checks' other outcome (signature text, machine name) is set.
        /// </summary>
        public static void Show(Harness h)
        {
            if (h.Form.LicenseValid)
            {
                h.Form.Signature = "5ac3";
                h.Form.MachineName = Environment.MachineName;
            }
            h.Show();
        }

        /// <summary>
        /// Places a marshaller at the aircraft with the Spawn button. With the aircraft stopped at heading 0,
        /// the marshaller faces 180 and stands radius metres north of the spot.
        /// </summary>
        public static AircraftMarshaller Place(Harness h, Form1.FullState s)
        {
            Show(h);
            // A frame before the click gives the form the aircraft state whose position becomes
            // the spot.
            h.Frame(s);
            Assert.True(h.Click("spawnButton"));
            // Waits until the marshaller is initialized and the form is no longer busy; the
            // message reports when 60 frames pass without that.
            Assert.True(Until(h, s, () => h.Form.CurrentMarshaller != null && h.Form.CurrentMarshaller.IsInitialized && !h.Form.IsBusyNow), "no marshaller");
            Run(h, s, 2);
            return h.Form.CurrentMarshaller;
        }
    }
}
