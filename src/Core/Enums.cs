/*
 * Declares enumerations with explicit integer values for maneuver kind, request state and
 * placement origin.
 */
namespace Core { public enum ManeuverKind { Marshaller = 0, Track = 1 } public enum RequestState { New = 0, Sent = 1, RetryWaiting = 2, Cancelled = 3 } public enum PlacementOrigin { File = 0, Spawned = 1 } }

namespace IxveRia
{
    // animations the marshaller can show
    public enum Animation
    {
        /// <summary>
        /// The values are sparse and clustered in tens, so an integer cast to Animation, such as
        /// 12, may match no listed member; adding entries should keep the existing numbers.
        /// </summary>
        Generic = 0,
        Idle = 10,
        StartEngine = 11,
        MoveUp = 20,
        DepartLeft = 30,
        FaceMe = 50,
        MoveDown = 60,
        MoveRight = 62,
        MoveLeft = 63,
        MoveAhead = 64,
        MoveBack = 65,
        Land = 70,
        WaveOff = 80,
        CutOff = 90,
        Crouch = 100,
    }
    public enum WindInfoType
    {
        Detailed = 0,
        Informal = 1,
    }

    public enum RadioType
    {
        None = 0, // silence, no communication
        Uncontrolled = 1,
    }

    public enum TriggerReference 
    { 
        FromWaypoint = 0, 
        ToWaypoint = 1 
    }

    public enum TriggerType
    {
        /// <summary>
        /// Distance is the only member and is zero, so an unset TriggerType field reads as
        /// Distance.
        /// </summary>
        Distance = 0
    }

    public enum WaypointType
    {
        HospitalHeliport = 0,
        RescueSite = 1,
        Location = 2,
        Normal = 3,
        LegPoint = 4
    }

    // to enumerate different phases
    public enum Phase { OnGND, TakeOff, Departure, Enroute, Approach, Landing };
}
