using IxveRia;
using Microsoft.FlightSimulator.SimConnect;

namespace Core
{
  /// <summary>
  /// Marshaller placement peser when a request is generated.
  /// </summary>
  public class PositionRequest : SimplePattern
  {
    /// <summary>
    /// Object placed next to the aircraft.
    /// </summary>
    private global::Maneuvers.SimObject placedObject; public PositionRequest(string identifier, global::Maneuvers.AircraftSession aircraft) : base(identifier, aircraft)
    {
      // The object is created without a position; Update() fills it in before the placement request
      // below is built.
      this.placedObject = new global::Maneuvers.SimObject(StringCatalog.Strings.DC(), null, aircraft.isOnGround, aircraft.owner);
      this.Update();

      // The constructor registers the new request with the form, so this result needs no
      // reference.
      new RequestBase(this.placedObject);
    }

    /// <summary>
    /// Initialize SimConnect user object and place it on the map.
    /// </summary>
    public override void Stop()
    {
      this.placedObject.Resync();
    }

    /// <summary>
    /// Updates the position of the placed object.
    /// </summary>
    /// <param name="altitude">Update value</param>
    public override void SetAltitude(double altitude)
    {
      this.placedObject.UpdatePosition(altitude);
    }

    #region Private Methods

    /// <summary>
    /// Returns the azimuth rotated by 180 degrees.
    /// </summary>
    /// <returns>Azimuth rotated by 180 degrees.</returns>
    private double ReverseHeading()
    {
      // Units.NormalizeDegrees is expected to wrap the heading back into range, so 350 + 180 becomes 170.
      return Units.NormalizeDegrees(Aircraft.Heading + 180);
    }

    /// <summary>
    /// Marshal Signal Angle
    /// </summary>
    /// <returns>Signal Angle</returns>
    private double SignalAngle()
    {
      return Units.NormalizeDegrees(Units.Reciprocal(Units.ToBearingFromMath(this.ReverseHeading())));
    }

    /// <summary>
    /// Distance in meters from the reference position.
    /// </summary>
    private double MoveDistance()
    {
      // The marshaller always stands a fixed 4 meters from the reference position.
      return 4;
    }
    #endregion

    /// <summary>
    /// Marshal move
    /// </summary>
    public override void Update()
    {
      // Latitude gains distance times sin(angle) converted to degrees, and longitude below uses
      // cos(angle) with its own degrees-per-meter factor, which depends on latitude.
      this.placedObject.Position.Latitude(Aircraft.Host.Position.Latitude() + MoveDistance() * Aircraft.Position.DegreesPerMeter() * System.Math.Sin(Units.ToRadians(SignalAngle())));
      this.placedObject.Position.Longitude(Aircraft.Host.Position.Longitude() + MoveDistance() * Aircraft.Position.DegreesPerLongitudeMeter() * System.Math.Cos(Units.ToRadians(SignalAngle())));
      // The height is taken from the aircraft, not from the reference object, and the figure faces
      // opposite to the aircraft's heading.
      this.placedObject.Position.Altitude(Aircraft.Position.Altitude());
      this.placedObject.Position.Heading(ReverseHeading());

      // The object is re-sent only if it already exists in the sim; otherwise the new position is
      // simply used by the pending placement.
      if (this.placedObject.IsSpawned())
      {
        this.placedObject.Spawn(true);
      }
    }
  }
}
