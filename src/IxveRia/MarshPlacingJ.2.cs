/*
 * Holds a latitude and longitude with optional altitude, radius, approach angle and locked
 * heading, plus the string fields Character, Marker, Light and Signal.
 */
using System;

namespace IxveRia
{
    public class MarshPlacingJ
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public Double? Alt { get; set; }
        public string Character { get; set; }
        public double? Radius { get; set; }
        public Double? ApproachAngle { get; set; }
        public Double? LockedHeading { get; set; }
        public string Marker { get; set; }
        public string Light { get; set; }
        public string Signal { get; set; }
    }
}
