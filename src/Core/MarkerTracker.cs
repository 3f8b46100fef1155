/*
 * Starts and stops placement maneuvers by distance from the flight model: placements within 10000
 * m get an unthrottled UpdateManeuver, and placements farther away have any running maneuver
 * stopped.
 */
using IxveRia;

namespace Core
{
    public class MarkerTracker
    {
        private Form1 owner;
        private PlanarPosition reference;
        public uint ActiveCount = 0;
        public MarkerTracker(Form1 owner) { this.owner = owner; }
        public void RefreshReference() {
            // Reruns UpdateMarkers only on the first call or once the aircraft is more than 300 m
            // from the stored clone; cloning keeps the reference from moving with the model.
            if (this.reference == null || this.reference.DistanceTo(this.owner.FlightModel.Position) > 300) {
                this.reference = this.owner.FlightModel.Position.Clone();
                this.UpdateMarkers();
            }
        }
        public void UpdateMarkers() {
            FlightModel model = this.owner.FlightModel;
            foreach (MarkerPlacement placement in this.owner.Placements) {
                if (placement.Position.DistanceTo(model.Position) > 10000) {
                    if (placement.ActiveManeuver != null) {
                        placement.StopManeuver();
                    }
                }
                else placement.UpdateManeuver(false);
            }
        }
    }
}
