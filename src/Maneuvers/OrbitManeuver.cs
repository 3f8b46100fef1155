/*
 * Track maneuver that creates a SimObject at a clone of the marker's position and hands it to
 * RetryingRequest; Stop calls Resync, which removes the object or cancels its request.
 */
using Core;
using StringCatalog;

namespace Maneuvers
{
    public class OrbitManeuver : ProcedureManeuver
    {
        private SimObject spawnedObject;
        public OrbitManeuver(string identifier, MarkerPlacement marker, bool suppressRetry) : base(identifier, marker)
        {
            this.spawnedObject = new SimObject(Strings.Dt(), marker.Position.Clone(), true, marker.Host);
            new RetryingRequest(this.spawnedObject, suppressRetry);
        }
        public override void Stop()
        {
            this.spawnedObject.Resync();
        }
    }
}
