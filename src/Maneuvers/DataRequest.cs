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
    /// <param name="Model3D">3D model representation data. (ID, name, position, etc.)</param>
    /// <param name="AirPortParking">Is the parking on the airport? <br>true: Yes</br> <br>false: Not</br></param>
    public DataRequest(MarkerPlacement Model3D, bool AirPortParking, IxveRia.Form1 form1) : base(StringCatalog.Strings.Dg(), Model3D.Position.Clone(), Model3D.IsOnGround(), form1)
    {
      // Keep the original model; the base received only a clone of its position, so later position
      // updates do not reach Model3D.
      this.Placement = Model3D;
      new SimConnectSession(this, AirPortParking);
    }

    public override void Apply(RequestBase e)
    {
      base.Apply(e);

      // Streams the position of this object every visual frame, using DataRequestId as
      // the request id so replies can be matched back.
      owner.Connection.RequestDataOnSimObject((IxveRia.Form1.RequestId)this.DataRequestId, IxveRia.Form1.DataDefinitionId.PositionDefinition, this.ObjectId, SIMCONNECT_PERIOD.VISUAL_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
    }

    public override void OnObjectData(Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_SIMOBJECT_DATA e)
    {
      base.OnObjectData(e);
      // Assumes the data arrives as a single LocationData struct registered under
      // PositionDefinition.
      IxveRia.Form1.LocationData Data = (IxveRia.Form1.LocationData)e.dwData[0];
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
