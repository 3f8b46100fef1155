/*
 * Request whose host is an AircraftMarshaller. After RequestBase has applied a reply and
 * unregistered the task, it resets the form's placement search and clears busy. An error also
 * clears busy.
 */
using App.SimObjects;
using Microsoft.FlightSimulator.SimConnect;

namespace Core
{
    public class InitialRequest : RequestBase
    {
        public InitialRequest(AircraftMarshaller marshaller) : base(marshaller)
        {
        }

        public override void OnReplyReceived(uint objectId)
        {
            base.OnReplyReceived(objectId);

            Owner.ResetPlacementSearch();
            Owner.SetBusy(false);
        }

        public override void OnError(SimConnect connection, SIMCONNECT_RECV_EXCEPTION exception)
        {
            base.OnError(connection, exception);

            Owner.SetBusy(false);
        }
    }
}
