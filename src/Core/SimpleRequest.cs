using Microsoft.FlightSimulator.SimConnect;

namespace Core
{
  /// <summary>
  /// Peser when placement of SimConnect user object failed.
  /// </summary>
  public class SimpleRequest : RequestBase
  {
    /// <summary>
    /// Peser when placement of SimConnect user object failed.
    /// </summary>
    /// <param name="aircraft">Request Exception Class</param>
    public SimpleRequest(global::Maneuvers.AircraftSession aircraft) : base(aircraft)
    {
    }

    /// <summary>
    /// Completed Process When Locating SimConnect User Objects
    /// </summary>
    /// <param name="objectId">Placed Object's ID</param>
    public override void Complete(uint objectId)
    {
      // Once the object has been placed, the cached distance is reset and manual placement mode
      // ends.
      base.Complete(objectId);
      this.form.ResetDistanceCache();
      this.form.ManualPlacement = false;
    }

    /// <summary>
    /// Completed Process When Locating SimConnect User Objects. Failed.
    /// </summary>
    /// <param name="sender">SimConnect Handle</param>
    /// <param name="exception">Exception Information</param>
    public override void HandleException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION exception)
    {
      base.HandleException(sender, exception);
      // Manual placement mode ends on failure too, so the form is not left waiting for a
      // placement.
      this.form.ManualPlacement = false;
    }
  }
}
