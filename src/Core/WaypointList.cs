/*
 * Holds a Label and an ordered list of AircraftProfile waypoints; IndexOfWaypoint returns a
 * waypoint's index, or -1 when it is absent.
 */
using System.Collections.Generic;
using App.SimObjects;

namespace Core
{
    public class WaypointList : PositionBase
    {
        public string Label;

        public int IndexOfWaypoint(AircraftProfile waypoint)
        {
            return Waypoints.IndexOf(waypoint);
        }

        public List<AircraftProfile> Waypoints = new List<AircraftProfile>();
    }
}
