/*
 * Smooths position fixes: each latitude, longitude or altitude written through the GeoPoint
 * setters becomes a sample in its own moving average over a window of 5, and each getter returns
 * that average instead of the last value written. Heading is not overridden, so it keeps the base
 * class's plain stored value.
 */
using Core;
using System.Linq;

namespace App.SimObjects
{
    public class SmoothedGeoPoint : GeoPoint
    {
        private const uint AverageWindow = 5;

        private MovingAverage latitudeAverage = new MovingAverage(0.0, AverageWindow);
        private MovingAverage longitudeAverage = new MovingAverage(0.0, AverageWindow);
        private MovingAverage altitudeAverage = new MovingAverage(0.0, AverageWindow);

        public override double GetLatitude()
        {
            return latitudeAverage.Average();
        }

        public override void SetLatitude(double value)
        {
            latitudeAverage.AddSample(value);
        }

        public override double GetLongitude()
        {
            return longitudeAverage.Average();
        }

        public override void SetLongitude(double value)
        {
            longitudeAverage.AddSample(value);
        }

        public override double GetAltitude()
        {
            return altitudeAverage.Average();
        }

        public override void SetAltitude(double value)
        {
            altitudeAverage.AddSample(value);
        }
    }
}
