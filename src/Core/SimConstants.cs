/*
 * Holds fixed numeric and string settings as public constants with no state or methods; because
 * they are const, their values are copied into any code that reads them when that code is
 * compiled.
 */
using System.Windows.Forms;

namespace Core
{
  public class SimConstants
  {
    public const uint NoneFlag = 0;
    public const long TimeoutMs = 5000;
    public const long MaxDelayMs = 10000;
    public const long ShortDelayMs = 3000;
    public const long RetryIntervalMs = 6;
    public const long LongDelayMs = 30;
    public const long RetryCount = 10;
    public const long LongTimeoutMs = 40;
    public const long ZeroOffset = 0;

    public const long SimDurationSeconds = 359;

    public const long PollIntervalSeconds = 8;

    public const long ReportIntervalSeconds = 12;

    /// <summary>
    /// Marshaller Model Id
    /// </summary>
    public const string ProfileName = "RenviBex_MarshallerM1";

    /// <summary>
    /// These three fields hold the four-letter text "null", not a null reference, so a check
    /// against null will not match them.
    /// </summary>
    public const string PlaceholderA = "null";

    public const string PlaceholderB = "null";

    public const string PlaceholderC = "null";

    public const double MinAltitudeMeters = -20;

    /// <summary>
    /// Together with MaxPitchDegrees this forms a symmetric range from -9 to 9.
    /// </summary>
    public const double MinPitchDegrees = -9;

    public const double MaxPitchDegrees = 9;

    public const double MaxBankDegrees = 20;


    public const double ZeroAngle = 0;

    public const double ZeroDistance = 0;

    public const double StepDegrees = 5;
  }
}
