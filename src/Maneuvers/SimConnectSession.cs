using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Microsoft.FlightSimulator.SimConnect;

namespace Maneuvers
{
    /// <summary>
    /// Subklasse von RetryingRequest,
    /// um auf Verbindungsversuche und Trennungen zu reagieren.
    /// </summary>
    public class SimConnectSession : Core.RetryingRequest
    {
        public SimConnectSession(DataRequest request, bool suppressRetry) : base(request, suppressRetry)
        {
        }

        /// <summary>
        /// Simconnect connect attempt.
        /// </summary>
        public override void Send()
        {
            // Set before base.Send runs, so ManualPlacement is already true during the attempt, before
            // the simulator has answered.
            this.form.ManualPlacement = true;
            base.Send();
        }

        /// <summary>
        /// Simconnect failed to connect or has disconnected.
        /// </summary>
        public override void HandleException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
        {
            base.HandleException(sender, data);
            // Cleared only after base handling returns; if it throws, ManualPlacement stays true.
            this.form.ManualPlacement = false;
        }
    }
}
