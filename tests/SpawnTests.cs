/*
 * Exercises the spawn and cycle buttons and the form's request list against the simulator's object
 * list. The Sim helpers register airports with helipad rows, build an airborne state, measure
 * distance with GeoPoint and close BriefingForm windows. Sim.Run steps up to 20 frames without
 * sleeping until a condition holds. A successful spawn shows as two objects after the one already
 * present: a request object at the spot, then the marshaller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Core;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace Tests
{
    public class SpawnTests
    {
        [Fact]
        public void SpawnsAtOwnPositionWithTheChosenModel()
        {
            using (Harness h = new Harness())
            {
                Form1.FullState here = Harness.State(47.5, 8.5);
                h.Frame(here);
                h.Get<ComboBox>("modelComboBox").SelectedIndex = 2;
                Assert.True(h.Click("spawnButton"));
                Assert.True(Sim.Run(h, here, () => Simulator.Objects.Count == 3 && !h.Form.IsBusyNow));

                SimObject request = Simulator.Objects[1], marshaller = Simulator.Objects[2];
                Assert.Equal(Phrases.Strings.Hf(), request.Title);
                Assert.Equal(47.5, request.Position.Latitude);
                Assert.Equal(8.5, request.Position.Longitude);
                Assert.Equal(Phrases.Strings.bC(), marshaller.Title);
                // Sim.Distance measures in metres, so the marshaller stands 8 m from the
                // aircraft's spot.
                Assert.Equal(8.0, Sim.Distance(marshaller, 47.5, 8.5), 3);
                Assert.Equal(Phrases.Strings.cd(), h.Form.StatusMessage);
                Assert.Equal(Color.Lime, h.Get<Panel>("marshallerStatusPanel").BackColor);
            }
        }

        [Fact]
        public void SpawnsAtTheNearestHelipadWhenNotReadyAndCyclesItsSpots()
        {
            // With AirportPageSize at 1, airport results come one per page; the finally block
            // restores 20 for the other tests.
            Simulator.AirportPageSize = 1;
            try
            {
                using (Harness h = new Harness())
                {
                    Sim.Airport("A", 47.5045, 47.5063, 47.5036);
                    Sim.Airport("B", 47.518, 47.518);
                    Form1.FullState far = Sim.NotReady(47.6), near = Sim.NotReady(47.5);

                    // At 47.6 the nearest helipad (47.518) is about 9 km away, so the click only
                    // sets the message formatted with 5000 and creates nothing.
                    h.Frame(far);
                    Assert.True(h.Click("spawnButton"));
                    Assert.Equal(string.Format(Phrases.Strings.cc(), 5000L), h.Form.StatusMessage);
                    Assert.Single(Simulator.Objects);

                    h.Frame(near);
                    Assert.True(h.Click("spawnButton"));
                    Assert.True(Sim.Run(h, near, () => Simulator.Objects.Count == 3 && !h.Form.IsBusyNow));
                    // Of A's pads, 47.5036 is closest to 47.5 (about 400 m), so the first spawn
                    // goes there.
                    Assert.Equal(47.5036, Simulator.Objects[1].Position.Latitude);
                    Assert.Equal(string.Format(Phrases.Strings.cD(), "A", string.Format(Phrases.Strings.ca(), 2), 1, 2), h.Form.StatusMessage);

                    // Each cycle click spawns again, first at 47.5063 and then back at 47.5036,
                    // and the marshaller's host follows the request object.
                    foreach (double spot in new[] { 47.5063, 47.5036 })
                    {
                        Assert.True(h.Click("cycleButton"));
                        Assert.True(Sim.Run(h, near, () => Simulator.Objects.Count == 3 && !h.Form.IsBusyNow && h.Form.CurrentMarshaller != null));
                        Assert.Equal(spot, Simulator.Objects[1].Position.Latitude);
                        Assert.Equal(spot, h.Form.CurrentMarshaller.host.Position.GetLatitude());
                    }
                }
            }
            finally
            {
                Simulator.AirportPageSize = 20;
            }
        }

        [Fact]
        public void RequestManagerWaitsOnBusyRetriesFailedCreatesAndOpensTheErrorWindow()
        {
            using (new PlacementFolder().Add("p.json", PlacementTests.Placing(47.5, 8.5)))
            using (Harness h = new Harness())
            {
                Form1.FullState here = Harness.State(47.5, 8.5);
                // 61 failing creates are set up here; the loop below expects error windows after
                // the 31st and 61st failures.
                Simulator.FailNextCreates = 61;
                // With BusySince 9 s ago the placement does not activate, and with 11 s ago it
                // does, so the cutoff lies between the two.
                h.Form.BusySince = DateTime.Now.AddSeconds(-9);
                h.Step(here);
                Assert.Null(h.Get<AircraftTrack>("activePlacement"));
                h.Form.BusySince = DateTime.Now.AddSeconds(-11);
                h.Step(here);
                Assert.Same(h.Form.Placements[0], h.Get<AircraftTrack>("activePlacement"));

                // An automatic activation retries a failed create, 1 s after the last attempt.
                List<RequestBase> tasks = h.Get<List<RequestBase>>("tasks");
                h.Step(here);
                h.Step(here);
                // Two frames use up one create, leaving 60.
                Assert.Equal(60, Simulator.FailNextCreates);
                List<int> windows = new List<int>();
                for (int i = 0; i < 100 && tasks.Count > 0; i++)
                {
                    // Moving each retry's last attempt 2 s back makes the 1 s gap pass, so a retry
                    // is due on every step.
                    tasks.OfType<RetryRequest>().ToList().ForEach(r => r.LastRetryTime = r.LastRetryTime?.AddSeconds(-2));
                    h.Step(here);
                    // 61 minus FailNextCreates is the number of failed creates so far, recorded
                    // whenever windows were closed.
                    if (Sim.CloseErrorWindows() > 0) windows.Add(61 - Simulator.FailNextCreates);
                }
                Assert.Equal(new[] { 31, 61 }, windows);
                // After all 61 failures the task list is empty, nothing beyond the first object
                // exists and the form is no longer busy.
                Assert.Single(Simulator.Objects);
                Assert.False(h.Form.IsBusyNow);

                // A user's spawn is not retried: its failure opens the window at once.
                Simulator.FailNextCreates = 1;
                Assert.True(h.Click("spawnButton"));
                h.Step(here);
                Assert.Equal(1, Sim.CloseErrorWindows());
                Assert.Empty(tasks);
                Assert.Single(Simulator.Objects);
            }
        }
    }

    /// <summary>The simulator side and the user's hand for these tests.</summary>
    internal static class Sim
    {
        public static bool Run(Harness h, Form1.FullState state, Func<bool> done)
        {
            // At most 20 steps without sleeping; returns the condition's final value.
            for (int i = 0; i < 20 && !done(); i++) h.Step(state);
            return done();
        }

        /// <summary>The aircraft off the ground (the frame's first integer is what Readiness reads).</summary>
        public static Form1.FullState NotReady(double latitude)
        {
            Form1.FullState s = Harness.State(latitude, 8.5);
            s.OnGround = 0;
            return s;
        }

        public static void Airport(string ident, double latitude, params double[] helipads)
        {
            Simulator.AddAirport(ident, "", latitude, 8.5, 0);
            Simulator.AddFacilityRow(ident, SIMCONNECT_FACILITY_DATA_TYPE.AIRPORT, new Form1.FacilityRecord { Ident = ident });
            // All pads share longitude 8.5 with the airport, so their distances depend only on
            // latitude.
            foreach (double pad in helipads)
                Simulator.AddFacilityRow(ident, SIMCONNECT_FACILITY_DATA_TYPE.HELIPAD, new Form1.AirportPoint { Latitude = pad, Longitude = 8.5 });
        }

        public static double Distance(SimObject o, double latitude, double longitude)
        {
            GeoPoint a = new GeoPoint(), b = new GeoPoint();
            a.SetLatitude(latitude);
            a.SetLongitude(longitude);
            b.SetLatitude(o.Position.Latitude);
            b.SetLongitude(o.Position.Longitude);
            return a.DistanceTo(b);
        }

        public static int CloseErrorWindows()
        {
            // Copies the open forms to a list first, because closing a form removes it from
            // Application.OpenForms while that collection would be enumerated.
            List<BriefingForm> open = Application.OpenForms.OfType<BriefingForm>().ToList();
            open.ForEach(f => f.Close());
            return open.Count;
        }
    }
}
