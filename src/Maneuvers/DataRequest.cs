using Core;
using Microsoft.FlightSimulator.SimConnect;

namespace Maneuvers
{
  /// <summary>
  /// Contains information on the SimConnect user object. (SimConnect_AICreateSimulatedObject SDK function)
  /// </summary>
  public class DataRequest : SimObject
  {
    /// <summary>
    /// 3D model representation data. (ID, name, position, etc.)
    /// </summary>
    public MarkerPlacement Placement;

    /// <summary>
    /// SIMCONNECT_DATA_INITPOSITION Data Structure
    /// </summary>
    /// <param name="placement">3D model representation data. (ID, name, position, etc.)</param>
    /// <param name="suppressRetry">Is the parking on the airport? <br>true: Yes</br> <br>false: Not</br></param>
    public DataRequest(MarkerPlacement placement, bool suppressRetry, IxveRia.Form1 form1) : base(StringCatalog.Strings.Dg(), placement.Position.Clone(), placement.IsOnGround(), form1)
    {
      // Keep the original model; the base received only a clone of its position, so later position
      // updates do not reach placement.
      this.Placement = placement;
      new SimConnectSession(this, suppressRetry);
    }

    public override void Apply(RequestBase request)
    {
      base.Apply(request);

      // Streams the position of this object every visual frame, using DataRequestId as
      // the request id so replies can be matched back.
      owner.Connection.RequestDataOnSimObject((IxveRia.Form1.RequestId)this.DataRequestId, IxveRia.Form1.DataDefinitionId.PositionDefinition, this.ObjectId, SIMCONNECT_PERIOD.VISUAL_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
    }

    public override void OnObjectData(Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_SIMOBJECT_DATA data)
    {
      base.OnObjectData(data);
      // Assumes the data arrives as a single LocationData struct registered under
      // PositionDefinition.
      IxveRia.Form1.LocationData Data = (IxveRia.Form1.LocationData)data.dwData[0];
      this.Position.Latitude(Data.Latitude);
      this.Position.Longitude(Data.Longitude);
      this.Position.Altitude(Data.Altitude);
      this.Position.Heading(Data.Heading);

      // A session is created only on the first data update, so an aircraft session exists only
      // once the object has actually reported a position.
      if (isFirstUpdate)
      {
        owner.ActiveAircraft = new AircraftSession(this, owner);
      }
    }
  }
}
