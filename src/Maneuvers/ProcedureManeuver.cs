/*
 * Base for marker-bound Track maneuvers, counted on the host's Sequencer when constructed; Update
 * and SetAltitude do nothing.
 */
using Core;
using StringCatalog;

namespace Maneuvers
{
    public abstract class ProcedureManeuver : Maneuver
    {
        public MarkerPlacement Marker;
        public ProcedureManeuver(string identifier, MarkerPlacement marker) : base(identifier, ToggleState.Track, marker.Host.Sequencer) {
            this.Marker = marker;
        }
        public static ProcedureManeuver Create(string identifier, MarkerPlacement marker, bool suppressRetry) {
            // Only the Strings.u() identifier gives a maneuver; any other gives null.
            return Strings.u() == identifier ? new OrbitManeuver(identifier, marker, suppressRetry) : null;
        }
        public override void Update() { }
        public override void SetAltitude(double altitude) { }
    }
}
