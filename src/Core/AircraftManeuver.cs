/*
 * Base for maneuvers tied to an AircraftSession, counted on the owner's Sequencer as Marshaller;
 * Create returns a PursuitManeuver for one catalog identifier, otherwise null.
 */
using Maneuvers;
using StringCatalog;

namespace Core
{
    public abstract class AircraftManeuver : Maneuver
    {
        public AircraftSession Aircraft;
        public AircraftManeuver(string identifier, AircraftSession aircraft) : base(identifier, ToggleState.Marshaller, aircraft.owner.Sequencer) { this.Aircraft = aircraft; }

        public static AircraftManeuver Create(string identifier, AircraftSession aircraft, bool suppressRetry) { return Strings.V() == identifier ? new PursuitManeuver(identifier, aircraft, suppressRetry) : null; }
    }
}
