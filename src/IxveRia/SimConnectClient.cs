/*
 * Declares two enums: Animation with fixed integer values that leave gaps, and Phase numbered from
 * zero in declaration order.
 */
using System.Windows.Forms;
using IxveRia.Properties;
using Microsoft.FlightSimulator.SimConnect;

namespace IxveRia
{
    /// <summary>
    /// Casting an unlisted integer such as 12 to this type still succeeds, but the result has no
    /// name.
    /// </summary>
    public enum Animation
    {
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

    public enum Phase
    {
        OnGND,
        TakeOff,
        Departure,
        Enroute,
        Approach,
        Landing,

    }
}
