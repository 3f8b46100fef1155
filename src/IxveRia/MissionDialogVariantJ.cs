/*
 * Decides whether a dialog variant applies to a task. Each pattern is a set of optional conditions
 * on the task's waypoint, its preceding arrival and its patient handling, and a null condition
 * matches anything. The variant applies when it has no patterns, or when at least one pattern
 * meets every condition it sets.
 */
using System.Linq;

namespace IxveRia
{
    public class MissionDialogPatternJ
    {
        public WaypointType? WaypointType { get; set; }
        public RadioType? WaypointRadioType { get; set; }
        public bool? WaypointIsVisible { get; set; }
        public bool? HasArrival { get; set; }
        public bool? HasPatientPickup { get; set; }
        public bool? HasPatientDropoff { get; set; }
    }

    public class MissionDialogVariantJ
    {
        public MissionDialogPatternJ[] Patterns { get; set; }
        public string[] Lines { get; set; }

        /// <summary>
        /// A pickup counts for a takeoff task whose HasPatientPickup is set, and for every winch
        /// rescue task whatever its data.
        /// </summary>
        private bool TaskHasPatientPickup(MissionTaskJ Task)
        {
            return Task is MissionTaskTakeoffJ && ((MissionTaskTakeoffJ)Task).HasPatientPickup || Task is MissionTaskWinchRescueJ;
        }

        private bool TaskHasPatientDropoff(MissionTaskJ Task)
        {
            return Task is MissionTaskLandJ && ((MissionTaskLandJ)Task).HasPatientDropoff;
        }

        public bool Matches(MissionTaskJ Task)
        {
            MissionWaypointJ Waypoint = Task.Waypoint;
            // Example: a pattern that sets only HasArrival = true matches any task whose preceding
            // task is an arrival task, whatever its waypoint.
            return Patterns == null || Patterns.Count() == 0 || Patterns.Any(p =>
                (p.WaypointType == null || p.WaypointType == Waypoint.WaypointType)
                && (p.WaypointRadioType == null || p.WaypointRadioType == Waypoint.RadioType)
                && (p.WaypointIsVisible == null || p.WaypointIsVisible == Waypoint.IsVisible)
                && (p.HasArrival == null || p.HasArrival == Task.HasArrival)
                && (p.HasPatientPickup == null || p.HasPatientPickup == TaskHasPatientPickup(Task))
                && (p.HasPatientDropoff == null || p.HasPatientDropoff == TaskHasPatientDropoff(Task))
            );
        }
    }
}
