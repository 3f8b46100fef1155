using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the program as a user does, behind the executable and licence checks: Form1 is built,
    /// the checks' outcome is set, and the rest of the start runs through the program's own code.
    /// The simulator stand-in then acts as the simulator, frame by frame.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public readonly Form1 Form;

        public Harness(bool licensed = true, bool connect = true)
        {
            Simulator.Reset();
            Simulator.FrameIntervalMs = 0;
            Form = new Form1();
            IntPtr handle = Form.Handle;
            Form.SignatureValid = licensed;
            Form.LicenseValid = licensed;
            Form.StartBehindChecks();
            if (connect)
            {
                Assert.True(WaitFor(() => Form.Connection != null && Form.SimVersion != 0), "no connection");
            }
        }

        /// <summary>Pumps the window's messages until the condition holds or the time is up.</summary>
        public bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(5);
            }
            return condition();
        }

        public void Pump(int milliseconds = 50) => WaitFor(() => false, milliseconds);

        /// <summary>One frame of user-aircraft data, delivered through the window's messages.</summary>
        public void Frame(Form1.FullState state)
        {
            Simulator.SetUserData(Form1.DataDefinition.PrimaryState, state);
            Simulator.Frame();
            Pump(20);
        }

        public static Form1.FullState State(double latitude, double longitude, double altitude = 0, int ready = 1)
        {
            return new Form1.FullState { Latitude = latitude, Longitude = longitude, Altitude = altitude, OnGround = 1, EngineRunning = 1, Ready = ready, Title = "", ModelName = "" };
        }

        /// <summary>
        /// Each AI object reports the position it was placed at (as the simulator would: the stand-in knows no
        /// variable meanings), then one frame runs.
        /// </summary>
        public void Step(Form1.FullState state)
        {
            foreach (SimObject o in Simulator.Objects.Where(o => o.Id != SimConnect.SIMCONNECT_OBJECT_ID_USER))
            {
                Simulator.SetData(o.Id, Form1.DataDefinition.PositionState, new Form1.GroundPosition { Latitude = o.Position.Latitude,
                    Longitude = o.Position.Longitude, Altitude = Core.GeoMath.FeetToMeters(o.Position.Altitude), Heading = o.Position.Heading });
            }
            Frame(state);
        }

        /// <summary>
        /// Shows the window as Application.Run does, behind the checks: the rest of Form1_Load has run already,
        /// so its handler (the checks) is taken off before the first Show.
        /// </summary>
        public void Show()
        {
            Form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), Form, "Form1_Load");
            Form.Show();
            Pump(50);
        }

        /// <summary>A click on a button, as PerformClick does it: a disabled button does nothing. True if it clicked.</summary>
        public bool Click(string button)
        {
            Button b = Get<Button>(button);
            if (b.Enabled)
            {
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(b, new object[] { EventArgs.Empty });
            }
            Pump(20);
            return b.Enabled;
        }

        public T Get<T>(string field) => (T)typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);

        public object Call(string method, params object[] args) =>
            typeof(Form1).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Form, args);

        public void Dispose()
        {
            // The program ends here: lines still waiting to be spoken go, so that no later test hears (or logs) them.
            Form.voiceAnnouncer?.ClearQueue();
            WaitFor(() => !(Form.voiceAnnouncer?.IsBusy ?? false), 10000);
            Form.Connection?.Dispose();
            Form.Dispose();
            Pump(10);
        }
    }
}
