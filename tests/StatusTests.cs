using System.Drawing;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace Tests
{
    public class StatusTests
    {
        [Fact]
        public void ConnectsAndAFrameReachesTheOwnAircraft()
        {
            using (Harness h = new Harness())
            {
                h.Frame(Harness.State(47.5, 8.5, 400));
                Assert.Equal(47.5, h.Form.OwnAircraft.Position.GetLatitude());
                Assert.Equal(8.5, h.Form.OwnAircraft.Position.GetLongitude());
                Assert.True(h.Form.IsOwnAircraftReady);
            }
        }
    }
}
