/*
 * Collects shared compile-time constants: numeric limits and timings as long or double, a client
 * name string, and three null token strings with identical text. Being const, each value is copied
 * into the calling code when that code compiles, so changing one requires rebuilding the code that
 * uses it.
 */
namespace Core
{
    public class DefaultValues
    {
        public const uint NoneId = 0U;
        public const long DefaultTimeout = 5000;
        public const long RequestState = 10000;
        public const long ShortDelayMs = 3000;
        public const long SampleCount = 6;
        public const long RetryLimit = 30;
        public const long MinDistance = 10;
        public const long AltitudeThreshold = 40;
        public const long NavMath = 0;
        public const long MaxHeading = 359;
        public const long PlaneCount = 8;
        public const long ClockPositions = 12;

        public const string ClientName = "RenviBex_MarshallerM1";
        public const string NullTokenA = "null";
        public const string NullTokenB = "null";
        public const string NullTokenC = "null";

        public const double DescentLimit = -20;
        public const double SinkLimit = -9;
        public const double ClimbLimit = 9;
        public const double ClimbRate = 20;
        public const double ZeroOffset = 0;
        public const double ZeroOffsetB = 0;
        public const double OffsetFive = 5;
    }
}
