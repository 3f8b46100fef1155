/*
 * Tests how JSON files in the application's placement folder become placements on the form and
 * marshallers in the simulator. Placing builds one entry as a JObject, and PlacementFolder writes
 * entries or raw text into named files and removes them on dispose. Each Harness created
 * afterwards loads them. One test moves the aircraft in and out of range; the other checks load
 * order, skipped input and the values kept with and without a licence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Core;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class PlacementTests
    {
        [Fact]
        public void PlacementActivatesWithin5KmAndIsRemovedBeyond()
        {
            using (new PlacementFolder().Add("p.json", Placing(47.5, 8.5, (nameof(MarshPlacingJ.Character), Phrases.Strings.bb()))))
            using (Harness h = new Harness())
            {
                ComboBox model = h.Get<ComboBox>("modelComboBox");
                // 47.7 is 0.2 degrees (about 22 km) from the placement, so only the one object
                // already present exists.
                h.Step(Harness.State(47.7, 8.5));
                Assert.Single(Simulator.Objects);

                Form1.FullState near = Harness.State(47.473, 8.5);
                // 47.473 is 0.027 degrees (about 3 km) away, inside 5 km, so a request object and
                // the S.bC() marshaller are created and the model combo follows the placement.
                Assert.True(Sim.Run(h, near, () => Simulator.Objects.Count == 3 && !h.Form.IsBusyNow));
                Assert.Equal(new[] { Phrases.Strings.Hf(), Phrases.Strings.bC() }, Simulator.Objects.Skip(1).Select(o => o.Title));
                Assert.Equal(47.5, Simulator.Objects[1].Position.Latitude);
                Assert.Equal(Phrases.Strings.bC(), model.SelectedValue);

                // 47.446 is about 6 km away, beyond 5 km: one step removes the marshaller and the
                // combo falls back to S.bA().
                h.Step(Harness.State(47.446, 8.5));
                Assert.Null(h.Form.CurrentMarshaller);
                Assert.Single(Simulator.Objects);
                Assert.Equal(Phrases.Strings.bA(), model.SelectedValue);
            }
        }

        [Fact]
        public void FilesLoadInNameOrderWithTheLicenceRules()
        {
            JObject full = Placing(47.5, 8.5, (nameof(MarshPlacingJ.Character), Phrases.Strings.ba()), (nameof(MarshPlacingJ.Alt), 250),
                (nameof(MarshPlacingJ.Radius), 45), (nameof(MarshPlacingJ.ApproachAngle), 5), (nameof(MarshPlacingJ.LockedHeading), 400),
                (nameof(MarshPlacingJ.Marker), Phrases.Strings.bM()), (nameof(MarshPlacingJ.Light), Phrases.Strings.bP()),
                (nameof(MarshPlacingJ.Signal), Phrases.Strings.bQ()));
            // 0.json cannot be parsed, and a.json has a non-object entry between its two
            // placements; both test what loading skips.
            using (new PlacementFolder().Add("0.json", "{").Add("a.json", full, "bad", Placing(48.0, 8.5))
                .Add("B.json", Placing(48.0027, 8.5, (nameof(MarshPlacingJ.Character), "?"))))
            {
                foreach (bool licensed in new[] { true, false })
                {
                    // The same files load once with a licence and once without.
                    using (Harness h = new Harness(licensed))
                    {
                        // B.json loads after a.json and drops its placement 300 m away; the bad file and entry are skipped.
                        Assert.Equal(new[] { 47.5, 48.0027 }, h.Form.Placements.Select(p => p.Position.GetLatitude()));
                        AircraftTrack p0 = h.Form.Placements[0];
                        Assert.Equal(Phrases.Strings.bB(), p0.Designation);
                        Assert.Equal(Phrases.Strings.bQ(), p0.Signal);
                        Assert.Equal(Phrases.Strings.bA(), h.Form.Placements[1].Designation);
                        // With a licence, out-of-range values come back bounded (radius 45 to 30,
                        // angle 5 to 10, heading 400 to 359) and the other fields are kept;
                        // without one, every field in the list takes the default on the second
                        // line.
                        Assert.Equal(licensed
                            ? new object[] { false, 250.0, 30.0, 10.0, true, 359.0, Phrases.Strings.bM(), Phrases.Strings.bP() }
                            : new object[] { true, 0.0, 8.0, 12.0, false, 0.0, Phrases.Strings.bL(), Phrases.Strings.bL() },
                            new object[] { p0.AltitudeUnknown, p0.Position.GetAltitude(), p0.Radius, p0.ApproachAngle, p0.IsHeadingLocked, p0.LockedHeading, p0.Marker, p0.Light });
                    }
                }
            }
        }

        /// <summary>
        /// Field names come from nameof on MarshPlacingJ, so they follow its property names.
        /// JToken.FromObject converts each value, and a repeated name overwrites the earlier one.
        /// </summary>
        internal static JObject Placing(double lat, double lon, params (string, object)[] fields)
        {
            JObject o = new JObject { [nameof(MarshPlacingJ.Lat)] = lat, [nameof(MarshPlacingJ.Lon)] = lon };
            foreach (var f in fields) o[f.Item1] = JToken.FromObject(f.Item2);
            return o;
        }
    }

    /// <summary>Placement files in the application's placement folder, removed again (with the folder, if made here).</summary>
    internal sealed class PlacementFolder : IDisposable
    {
        private readonly string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Phrases.Strings.Dc());
        private readonly List<string> files = new List<string>();
        /// <summary>
        /// True only when the constructor had to make the folder, so Dispose removes only a folder
        /// this instance created.
        /// </summary>
        private readonly bool created;

        public PlacementFolder()
        {
            created = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Wraps the entries in a JArray under the S.Dc() key, the same text as the folder name.
        /// </summary>
        public PlacementFolder Add(string name, params JToken[] entries) =>
            Add(name, new JObject { [Phrases.Strings.Dc()] = new JArray(entries) }.ToString());

        /// <summary>
        /// Raw text lets a test write JSON that does not parse.
        /// </summary>
        public PlacementFolder Add(string name, string text)
        {
            files.Add(Path.Combine(folder, name));
            File.WriteAllText(files.Last(), text);
            return this;
        }

        public void Dispose()
        {
            files.ForEach(File.Delete);
            // The files go first because Directory.Delete without recursion needs an empty folder.
            if (created) Directory.Delete(folder);
        }
    }
}
