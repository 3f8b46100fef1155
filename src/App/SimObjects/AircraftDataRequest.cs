/*
 * Creates and follows a sim object for an AircraftTrack. The constructor starts from a clone of
 * the track's position and creates a BusyRequest, which registers itself with the form. When the
 * reply arrives, ApplyReceivedData subscribes to PositionState data every visual frame. Each
 * OnDataReceived copies latitude, longitude, altitude and heading into Position, and while
 * JustInitialized is true it installs a new AircraftMarshaller as the form's CurrentMarshaller.
 */
using Core;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;

namespace App.SimObjects
{
    public class AircraftDataRequest : AircraftPosition
    {
        public AircraftTrack Aircraft;

        public AircraftDataRequest(AircraftTrack track, bool suppressRetry, Form1 form) : base(Phrases.Strings.Hf(), track.Position.Clone(), track.AltitudeUnknown, form)
        {
            Aircraft = track;
            new BusyRequest(this, suppressRetry);
        }

        public override void ApplyReceivedData(RequestBase request)
        {
            base.ApplyReceivedData(request);

            // Subscribes to position updates every visual frame, keyed by DataRequestId.
            Owner.Connection.RequestDataOnSimObject((Form1.RequestId)DataRequestId, Form1.DataDefinition.PositionState, ObjectId, SIMCONNECT_PERIOD.VISUAL_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
        }

        public override void OnDataReceived(SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            base.OnDataReceived(data);

            Form1.GroundPosition position = (Form1.GroundPosition)data.dwData[0];
            Position.SetLatitude(position.Latitude);
            Position.SetLongitude(position.Longitude);
            Position.SetAltitude(position.Altitude);
            Position.SetHeading(position.Heading);

            if (JustInitialized)
            {
                Owner.CurrentMarshaller = new AircraftMarshaller(this, Owner);
            }
        }
    }
}
