using StringCatalog;

namespace Core
{
    /// <summary>
    /// Base for all maneuvers; constructing one increments the tracker's active count, which
    /// StopManeuver later decrements.
    /// </summary>
    public abstract class Maneuver
    {
        public ToggleState Kind;
        public string Identifier;
        public Maneuver(string identifier, ToggleState kind, MarkerTracker tracker) {
            this.Kind = kind;
            this.Identifier = identifier;
            tracker.ActiveCount++;
        }
        /// <summary>
        /// Exactly one identifier maps to Marshaller, meaning aircraft-driven; every other identifier maps
        /// to Track.
        /// </summary>
        public static ToggleState ResolveKind(string identifier) { return Strings.V() == identifier ? ToggleState.Marshaller : ToggleState.Track; }
        public abstract void Stop();
        public abstract void SetAltitude(double altitude);
        public abstract void Update();
    }
}
