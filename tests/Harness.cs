using System;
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
            return new Form1.FullState { Latitude = latitude, Longitude = longitude, Altitude = altitude, Year = 1, Month = 1, Day = ready, Title = "", ModelName = "" };
        }

        public T Get<T>(string field) => (T)typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);

        public object Call(string method, params object[] args) =>
            typeof(Form1).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Form, args);

        public void Dispose()
        {
            Form.Connection?.Dispose();
            Form.Dispose();
            Pump(10);
        }
    }
}
