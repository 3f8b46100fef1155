/*
 * Sets the form busy before the creation request is sent and clears it after any error. This
 * includes errors that RetryRequest turns into retries, because SetBusy(false) runs after the base
 * error handling returns.
 */
using Core;
using Microsoft.FlightSimulator.SimConnect;

namespace App.SimObjects
{
    public class BusyRequest : RetryRequest
    {
        public BusyRequest(AircraftDataRequest aircraft, bool suppressRetry) : base(aircraft, suppressRetry)
        {
        }

        public override void SendInitPosition()
        {
            Owner.SetBusy(true);

            base.SendInitPosition();
        }

        public override void OnError(SimConnect connection, SIMCONNECT_RECV_EXCEPTION exception)
        {
            base.OnError(connection, exception);

            Owner.SetBusy(false);
        }
    }
}
