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
    /// <param name="ere">Request Exception Class</param>
    public SimpleRequest(global::Maneuvers.AircraftSession ere) : base(ere)
    {
    }

    /// <summary>
    /// Completed Process When Locating SimConnect User Objects
    /// </summary>
    /// <param name="m">Placed Object's ID</param>
    public override void Complete(uint m)
    {
      // Once the object has been placed, the cached distance is reset and manual placement mode
      // ends.
      base.Complete(m);
      this.form.ResetDistanceCache();
      this.form.ManualPlacement = false;
    }

    /// <summary>
    /// Completed Process When Locating SimConnect User Objects. Failed.
    /// </summary>
    /// <param name="m">SimConnect Handle</param>
    /// <param name="n">Exception Information</param>
    public override void HandleException(SimConnect m, SIMCONNECT_RECV_EXCEPTION n)
    {
      base.HandleException(m, n);
      // Manual placement mode ends on failure too, so the form is not left waiting for a
      // placement.
      this.form.ManualPlacement = false;
    }
  }
}
