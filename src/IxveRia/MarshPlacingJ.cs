/*
 * Settings record for one marshaller placement: callsign, type, latitude and longitude, optional
 * altitude, radius, approach angle and locked heading, plus character, marker, light and signal
 * strings.
 */
using System;

namespace IxveRia
{
    public class MarshPlacingJ
    {
        public string Callsign { get; set; } = Phrases.Strings.e();
        public string Type { get; set; } = Phrases.Strings.cC();
        public double Lat { get; set; }
        public double Lon { get; set; }
        public double? Alt { get; set; }
        public string Character { get; set; }
        public double? Radius { get; set; }
        public double? ApproachAngle { get; set; }
        public double? LockedHeading { get; set; }
        public string Marker { get; set; }
        public string Light { get; set; }
        public string Signal { get; set; }
    }
}
