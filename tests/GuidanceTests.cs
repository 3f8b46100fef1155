/*
 * Drives the aircraft marshaller frame by frame through the Harness and the Crew helpers, then
 * checks the animations it sends, where it stands, the window's colours and status text, and the
 * controls that steer it. Fly turns (distance south, height) pairs into user-aircraft states along
 * longitude 8.5 and records only the changes in the sent animation. The tests cover a taxi-in
 * ending in cut-off, heading lock with a typed radius and step size, the phase combo, the too-low
 * warning and wave-off, a spawn at the current altitude, and the unlicensed window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.SimObjects;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 8 and 14: the marshaller's guidance each frame and the controls that steer it.</summary>
    public class GuidanceTests
    {
        /// <summary>Frames of an approach from the south (distance south of the spot, height); the animations sent, each once.</summary>
        private static List<Animation> Fly(Harness h, ref Form1.FullState s, params (double south, double height)[] path) => Fly(h, ref s, new List<Animation>(), path);

        /// <summary>
        /// Runs the pairs in order and appends to the given list, so a later call can continue an
        /// earlier sequence.
        /// </summary>
        private static List<Animation> Fly(Harness h, ref Form1.FullState s, List<Animation> seen, params (double south, double height)[] path)
        {
            foreach ((double south, double height) in path)
            {
                // 111132 m per degree of latitude. For example, 300 m south gives 47.5 −
                // 300/111132 ≈ 47.4973.
                s.Latitude = 47.5 - south / 111132.0;
                s.Altitude = height;
                // The aircraft counts as on the ground only at height 0.
                s.OnGround = height > 0 ? 0 : 1;
                Crew.Run(h, s, 1, 30);
                // The sent value is a uint, so it is cast through uint to the enum.
                Animation a = (Animation)(uint)Crew.Sent.Animation;
                // Repeats are collapsed: frames sending Idle, Idle, FaceMe record [Idle, FaceMe].
                if (seen.Count == 0 || seen.Last() != a)
                {
                    seen.Add(a);
                }
            }
            return seen;
        }

        [Fact]
        public void TaxiingInFromTheApproachSideEndsInCutOff()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                Crew.Place(h, s);
                // A descent from 300 m out and 60 m up down to half a metre from the spot.
                List<Animation> seen = Fly(h, ref s, (300, 60), (150, 35), (80, 17), (40, 8.5), (10, 2.5), (0.5, 1));
                Form1.PlaneState sent = Crew.Sent;
                Assert.Equal(1.0, sent.Latitude);
                Assert.Equal(100.0, sent.AnimationOffset);
                Assert.Equal(1.0, sent.StepSize);
                Assert.Equal(0.05, sent.RollOffset, 6);
                Assert.Equal(Color.Lime, h.Get<Panel>("animationStatusPanel").BackColor);
                // Touched down at the spot and stopped: Land until it has held for a second, then the cut-off.
                for (int i = 0; i < 60 && seen.Last() != Animation.CutOff; i++)
                {
                    Fly(h, ref s, seen, (0, 0));
                }
                Assert.Equal(new List<Animation> { Animation.Idle, Animation.FaceMe, Animation.MoveDown, Animation.Land, Animation.CutOff }, seen);
                Assert.Equal(Phase.OnGND, h.Form.CurrentMarshaller.Phase());
                Assert.Equal(SystemColors.Control, h.Form.BackColor);
            }
        }

        [Fact]
        public void LockedHeadingTypedRadiusAndStepPlaceAndDriveTheMarshaller()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                AircraftMarshaller m = Crew.Place(h, s);
                SimObject o = Simulator.Find(m.ObjectId);
                // Placed 8 m north of the spot: 47.5 + 8/111132 ≈ 47.5000720.
                Assert.Equal(47.5000720, o.Position.Latitude, 7);
                Crew.Lock(h, s, 90);
                Crew.Run(h, s, 3);
                // Facing east, 8 m west of the spot.
                Assert.Equal(90, m.Heading);
                Assert.Equal(90, o.Position.Heading);
                Assert.Equal(47.5, o.Position.Latitude, 7);
                // 8 m west at latitude 47.5: 8 / (111132 × cos 47.5°) ≈ 8 / 75080 ≈ 0.0001066, so
                // 8.5 − 0.0001066 ≈ 8.4998934.
                Assert.Equal(8.4998934, o.Position.Longitude, 7);
                Core.ValidatingNumericUpDown radius = h.Get<Core.ValidatingNumericUpDown>("radiusUpDown");
                // Typing alone does not commit the value: after two more runs the marshaller is
                // still 8 m out.
                radius.Text = "12";
                Crew.Run(h, s, 2);
                Assert.Equal(8.4998934, o.Position.Longitude, 7);
                // OnKeyDown is protected, so Return is delivered by reflection. That commits 12.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(radius, new object[] { new KeyEventArgs(Keys.Return) });
                Crew.Run(h, s, 2);
                // 12 m west: 12 / 75080 ≈ 0.0001598, giving 8.4998402.
                Assert.Equal(8.4998402, o.Position.Longitude, 7);
                // Typed as the box's culture writes it.
                CultureInfo culture = CultureInfo.CurrentCulture;
                // de-DE writes the decimal separator as a comma, so "12,5" has to read as 12.5.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    radius.Text = "12,5";
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(radius, new object[] { new KeyEventArgs(Keys.Return) });
                    Assert.Equal(12.5m, radius.Value);
                }
                finally
                {
                    // Restored in finally so a failed assert cannot leave later tests in de-DE.
                    CultureInfo.CurrentCulture = culture;
                }
                // A step size of 5 in the box is sent as 10.0.
                h.Get<NumericUpDown>("stepSizeUpDown").Value = 5;
                Crew.Run(h, s);
                Assert.Equal(10.0, Crew.Sent.StepSize);
            }
        }

        [Fact]
        public void PhasePickedInTheComboIsApplied()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                AircraftMarshaller m = Crew.Place(h, s);
                // Holding 30 m south and 5 m up in the default phase sends only MoveUp.
                Assert.Equal(new List<Animation> { Animation.MoveUp }, Fly(h, ref s, (30, 5), (30, 5)));
                ComboBox phases = h.Get<ComboBox>("phaseComboBox");
                Assert.Equal(new[] { "TakeOff", "Landing" }, phases.Items.Cast<ComboItemPhase>().Select(p => p.ID));
                // Picking Landing applies it at once, and the combo then lists the current phase
                // first.
                phases.SelectedIndex = 1;
                Assert.Equal(Phase.Landing, m.Phase());
                Assert.Equal(new List<Animation> { Animation.MoveDown }, Fly(h, ref s, (30, 5), (30, 5)));
                Assert.Equal(new[] { "Landing", "TakeOff" }, phases.Items.Cast<ComboItemPhase>().Select(p => p.ID));
            }
        }

        [Fact]
        public void TooLowInLandingWarnsThenWavesOffOnlyWhileValidated()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                Crew.Place(h, s);
                // 10 m up at 200 m: under 4 degrees seen from the projected point.
                Assert.Equal(new List<Animation> { Animation.Idle, Animation.FaceMe, Animation.MoveAhead }, Fly(h, ref s, (600, 50), (400, 35), (200, 10)));
                // The pale yellow background and the Hi()+HI() status are the warning, shown
                // before any wave-off.
                Assert.Equal(Color.LemonChiffon, h.Form.BackColor);
                Assert.StartsWith(Phrases.Strings.Hi() + Phrases.Strings.HI(), h.Form.StatusMessage);
                // Runs until WaveOff is sent, which turns the background light red.
                Assert.True(Crew.Until(h, s, () => Crew.Sent.Animation == (uint)Animation.WaveOff));
                Assert.Equal(Color.LightCoral, h.Form.BackColor);
                Assert.StartsWith(Phrases.Strings.Hj(), h.Form.StatusMessage);
                // With the box unchecked, the marshaller goes back to MoveAhead and the warning
                // colour, and stops waving off.
                h.Get<CheckBox>("validatedCheckBox").Checked = false;
                Crew.Run(h, s, 20, 150);
                Assert.Equal((uint)Animation.MoveAhead, Crew.Sent.Animation);
                Assert.Equal(Color.LemonChiffon, h.Form.BackColor);
            }
        }

        [Fact]
        public void CurrentAltitudeSpawnIsRaisedBackAtTheDistanceMarks()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState s = Harness.State(47.5, 8.5, 100);
                Crew.Show(h);
                h.Get<RadioButton>("currentAltitudeRadioButton").PerformClick();
                AircraftMarshaller m = Crew.Place(h, s);
                SimObject o = Simulator.Find(m.ObjectId);
                // The 100 m spawn altitude is sent in feet: 100 / 0.3048 ≈ 328.084. The object is
                // not on the ground.
                Assert.Equal(328.084, o.Position.Altitude, 3);
                Assert.Equal(0u, o.Position.OnGround);
                Fly(h, ref s, (600, 150), (520, 150));
                // The simulator has the marshaller sink to 90 m; it is raised only once the aircraft crosses 500 m.
                SIMCONNECT_DATA_INITPOSITION p = o.Position;
                // 90 m is written to the object in feet, as the simulator keeps it.
                p.Altitude = 90 / 0.3048;
                o.Position = p;
                // At 510 m and 505 m the aircraft has not yet crossed 500 m, so the marshaller's
                // position reports the sunk 90 m.
                Fly(h, ref s, (510, 150), (505, 150));
                Assert.Equal(90, m.Position.GetAltitude(), 3);
                // At 495 m it is raised back to the 100 m spawn altitude.
                Fly(h, ref s, (495, 150));
                Assert.Equal(328.084, o.Position.Altitude, 3);
            }
        }

        [Fact]
        public void WithoutLicenceTheLicensedControlsAreDisabledAndNoWarningFires()
        {
            using (Harness h = new Harness(licensed: false))
            {
                Form1.FullState s = Harness.State(47.5, 8.5);
                Crew.Place(h, s);
                // Every control in this list is disabled without a licence. The spawn, model and
                // signal controls stay usable.
                string[] licensed = { "cycleButton", "onGroundRadioButton", "currentAltitudeRadioButton", "validatedCheckBox", "lockedHeadingUpDown", "headingLockButton", "glidePathCheckBox", "stepSizeUpDown", "radiusUpDown", "approachAngleUpDown", "phaseComboBox", "markerComboBox", "lightComboBox" };
                Assert.All(licensed, name => Assert.False(h.Get<Control>(name).Enabled, name));
                Assert.All(new[] { "spawnButton", "modelComboBox", "signalComboBox" }, name => Assert.True(h.Get<Control>(name).Enabled, name));
                // Harness.Click does nothing on a disabled button, so heading lock stays off.
                h.Click("headingLockButton");
                Assert.False(h.Form.HeadingEnabled);
                string status = h.Form.StatusMessage;
                // Unlicensed guidance sends Generic where the licensed run sends MoveAhead, with
                // no colour change or status message.
                Assert.Equal(new List<Animation> { Animation.Idle, Animation.FaceMe, Animation.Generic }, Fly(h, ref s, (600, 50), (400, 30), (200, 10)));
                Crew.Run(h, s, 20, 150);
                Assert.Equal((uint)Animation.Generic, Crew.Sent.Animation);
                Assert.Equal(SystemColors.Control, h.Form.BackColor);
                Assert.Equal(status, h.Form.StatusMessage);
            }
        }
    }
}
