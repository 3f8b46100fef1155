/*
 * Describes one mission waypoint loaded from JSON and turns it into the spoken and logged text the
 * mission needs. Init must run after deserialization: it stores the Form that the
 * aircraft-relative properties use, throws on a bad ID, and fills the Name, InSightName, Callsign
 * and Frequency defaults. The position properties build a fresh GeoPoint from Lat, Lon and Alt on
 * each read and measure from the own aircraft's current position, so their results change as the
 * aircraft moves. WriteToLog writes the settings to the form log line by line.
 */
using Core;
using App.SimObjects;
using Phrases;
using Newtonsoft.Json;
using System;

namespace IxveRia
{
    public class MissionWaypointJ
    {
        /// <summary>
        /// Null until Init runs; the aircraft-based properties and WriteToLog dereference it.
        /// </summary>
        public Form1 Form;

        [JsonProperty(Required = Required.Always)]
        public WaypointType WaypointType { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double Lat { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double Lon { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string ID { get; set; }

        [JsonProperty(Required = Required.Always)]

        public string Name { get; set; }

        [JsonProperty(Required = Required.Always)]

        public RadioType RadioType { get; set; }

        public double Alt { get; set; } = 0;

        public string InSightName { get; set; } = Strings.e();

        public string Callsign { get; set; } = Strings.e();

        public string Frequency { get; set; } = Strings.e();

        public WindInfoType WindInfoType { get; set; } = WindInfoType.Informal;

        public bool IsVisible = true;

        public string FSUserWaypointID;


        /// <summary>
        /// Copies Form and the JSON-backed properties. IsVisible and FSUserWaypointID keep their
        /// defaults on the copy, and Init is not run again.
        /// </summary>
        public MissionWaypointJ Clone()
        {
            MissionWaypointJ NewMissionWaypoint = new MissionWaypointJ();

            NewMissionWaypoint.Form = Form;
            NewMissionWaypoint.WaypointType = WaypointType;
            NewMissionWaypoint.Lat = Lat;
            NewMissionWaypoint.Lon = Lon;
            NewMissionWaypoint.ID = ID;
            NewMissionWaypoint.Name = Name;
            NewMissionWaypoint.RadioType = RadioType;
            NewMissionWaypoint.Alt = Alt;
            NewMissionWaypoint.InSightName = InSightName;
            NewMissionWaypoint.Callsign = Callsign;
            NewMissionWaypoint.Frequency = Frequency;
            NewMissionWaypoint.WindInfoType = WindInfoType;

            return NewMissionWaypoint;
        }


        /// <summary>
        /// A bad ID throws before any default is filled, leaving Form set and the other fields
        /// unchanged.
        /// </summary>
        public void Init(Form1 Form)
        {
            this.Form = Form;

            // Check ID
            if (!IDIsOK)
                throw new Exception(Strings.fd() + ID + Strings.fE());

            // Handle missing optional arguments
            if (Strings.e() == Name)
                Name = ID;

            // Runs after the Name default because GetInSightName falls back to Name for types
            // other than heliport and rescue site.
            if (Strings.e() == InSightName)
                InSightName = GetInSightName();


            // Defaults apply only to uncontrolled rescue sites and hospital heliports. Any other
            // combination keeps the Strings.e() value, which HasCallsign and FrequencyString treat
            // as absent.
            if (Strings.e() == Callsign && RadioType.Uncontrolled == RadioType)
            {
                if (WaypointType.RescueSite == WaypointType)
                    Callsign = Strings.fe();
                else if (WaypointType.HospitalHeliport == WaypointType)
                    Callsign = Strings.fF();
            }

            if (Strings.e() == Frequency && RadioType.Uncontrolled == RadioType)
            {
                if (WaypointType.RescueSite == WaypointType)
                    Frequency = Strings.ff();
                else if (WaypointType.HospitalHeliport == WaypointType)
                    Frequency = Strings.fG() ;
            }

        }

        /// <summary>
        /// Example: AB12C passes, ab12c fails on the lower-case letters and ABCD fails on length. A
        /// hospital heliport skips the length check, so H1 passes.
        /// </summary>
        private bool IDIsOK
        {
            get
            {
                if (ID == null || (5 != ID.Length && WaypointType.HospitalHeliport != WaypointType))
                    return false;

                // All ID letters must be upper case alpha numerical
                foreach (char c in ID)
                {
                    if (!( (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') ))
                        return false;
                }

                return true;
            }
        }

        private string GetInSightName()
        {
            switch(WaypointType)
            {
                case WaypointType.HospitalHeliport:
                    return Strings.fg();
                case WaypointType.RescueSite:
                    return Strings.fe();
                default:
                    return Name;
            }
        }

        public void WriteToLog()
        {
            Form.Log(Strings.fH(), Strings.a());
            Form.Log(Strings.fh() + Name + (FSUserWaypointID != null ? Strings.CW() + FSUserWaypointID + Strings.r() : Strings.e()), Strings.a());
            Form.Log(Strings.fI() + InSightName, Strings.a());
            Form.Log(string.Format(Strings.fi(), WaypointType), Strings.a());
            Form.Log(string.Format(Strings.fJ(), Lat), Strings.a());
            Form.Log(string.Format(Strings.fj(), Lon), Strings.a());
            Form.Log(Strings.fK() + ID, Strings.a());
            Form.Log(string.Format(Strings.fk(), RadioType), Strings.a());
            Form.Log(Strings.fL() + Callsign, Strings.a());
            Form.Log(Strings.fl() + Frequency, Strings.a());
            Form.Log(Strings.fM() + WindInfoType.ToString(), Strings.a());
            Form.Log(Strings.fm() + IsVisible.ToString(), Strings.a());
        }


        /// <summary>
        /// Alt is read as feet and stored in the GeoPoint as meters. A new object is made on each
        /// read, so changing it does not change the waypoint.
        /// </summary>
        public GeoPoint POS
        {
            get
            {
                GeoPoint retVal = new GeoPoint();
                retVal.SetLatitude(Lat);
                retVal.SetLongitude(Lon);
                retVal.SetAltitude(GeoMath.FeetToMeters(Alt));

                return retVal;
            }
        }

        public bool HasCallsign
        {
            get
            {
                return Strings.e() != Callsign;
            }
        }

        /// <summary>
        /// Distance is given in nautical miles to one decimal and bearing in whole degrees, with 0
        /// shown as 360. Example: a relative bearing of 0.4 rounds to 0 and is reported as 360.
        /// </summary>
        public string BearingDistance
        {
            get
            {
                TrackedAircraft Heli = Form.OwnAircraft;

                double Dist = Math.Round(GeoMath.MetersToNauticalMiles(Heli.Position.DistanceTo(POS)), 1);
                int Bear = (int)Math.Round(Heli.RelativeBearing(Heli.Position.CompassBearingTo(POS)));
                Bear = Bear == 0 ? 360 : Bear;

                return string.Format(Strings.fN(), Bear, Dist);
            }
        }

        public string Distance
        {
            get
            {
                // Uses the same measure as BearingDistance, but the value is not rounded here
                // before TextFormatter formats it.
                return TextFormatter.FormatDistance(GeoMath.MetersToNauticalMiles(Form.OwnAircraft.Position.DistanceTo(POS)));
            }
        }

        public string GetETA(double AddMinutes)
        {
            double dist_NM = GeoMath.MetersToNauticalMiles(Form.OwnAircraft.Position.DistanceTo(POS));
            double hel_kts = GeoMath.MetersPerSecondToKnots(Form.OwnAircraft.GroundSpeed);

            // Speeds under 60 knots, a hover included, count as 60, which keeps the estimate
            // finite.
            if (hel_kts < 60.0)
                hel_kts = 60.0;

            // Example: 5 NM at 40 knots counts as 60 knots and gives 5 minutes, and AddMinutes of
            // 2 makes 7. 0.5 NM at 120 knots is 0.25 minutes, which rounds up to 1 and selects the
            // singular word.
            int minutes = (int)Math.Ceiling(dist_NM / hel_kts * 60.0 + AddMinutes);

            string MinutesString = (1 == minutes) ? Strings.fO() : Strings.fn();


            return Strings.fo() + TextFormatter.FormatNumber(minutes) + Strings.BM() + MinutesString + Strings.aT();
        }

        public string Direction8From
        {
            get
            {
                TrackedAircraft heli = Form.OwnAircraft;
                // The bearing is reversed, running from the waypoint to the aircraft, before the
                // aircraft's RelativeBearing converts it.
                double RevB = POS.CompassBearingTo(heli.Position);

                return TextFormatter.CompassPoint8(heli.RelativeBearing(RevB));
            }
        }

        public string Direction8To
        {
            get
            {
                TrackedAircraft heli = Form.OwnAircraft;
                double b = heli.Position.CompassBearingTo(POS);

                return TextFormatter.CompassPoint8(heli.RelativeBearing(b));
            }
        }

        public string Direction16To
        {
            get
            {
                TrackedAircraft heli = Form.OwnAircraft;
                double b = heli.Position.CompassBearingTo(POS);

                return TextFormatter.CompassPoint16(heli.RelativeBearing(b));
            }
        }

        public string RelBearing8To
        {
            get
            {
                // Unlike the Direction properties, these subtract the heading stored on the
                // Position GeoPoint through GeoPoint.RelativeBearingTo instead of calling
                // TrackedAircraft.RelativeBearing.
                return TextFormatter.CompassPoint8Short(Form.OwnAircraft.Position.RelativeBearingTo(POS));
            }
        }

        public string RelBearing12To
        {
            get
            {
                return TextFormatter.ClockPosition(Form.OwnAircraft.Position.RelativeBearingTo(POS)) + Strings.fP();
            }
        }


        public string WindInfo
        {
            get
            {
                TrackedAircraft Heli = Form.OwnAircraft;

                double WindSpeed_KTS = Heli.WindSpeed;

                double WindDir = Heli.WindDirection;
                double WindDirHeading = Heli.RelativeBearing(WindDir);


                // Below 3 knots a fixed string replaces both formats.
                if (WindSpeed_KTS < 3.0)
                    return Strings.fp();

                if(WindInfoType.Informal == WindInfoType)
                {
                    return Strings.fQ() + TextFormatter.FormatHeading(WindDirHeading) + Strings.fq() + TextFormatter.FormatCount(WindSpeed_KTS);
                }
                else
                {
                    // The formal form names the raw wind direction, not the relative one that the
                    // informal form uses.
                    string DirString = TextFormatter.CompassPoint8(WindDir);
                    string InfString;

                    // Example: 15 knots falls in the second band, and exactly 10, 20 or 30 knots
                    // belongs to the lower band.
                    if (WindSpeed_KTS <= 10.0)
                        InfString = Strings.fR();
                    else if (WindSpeed_KTS <= 20.0)
                        InfString = Strings.fr();
                    else if (WindSpeed_KTS <= 30.0)
                        InfString = Strings.fS();
                    else
                        InfString = Strings.fs();


                    return Strings.fT() + InfString + Strings.ft() + DirString;
                }
            }
        }


        public string FrequencyString
        {
            get
            {
                if (Strings.e() != Frequency)
                    return TextFormatter.FormatWords(Frequency);

                return Strings.e();
            }
        }

        public string CallsignString
        {
            get
            {
                return TextFormatter.FormatSpelling(Callsign);
            }
        }
    }
}
