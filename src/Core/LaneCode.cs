/*
 * Declares three enums whose values number from zero in declaration order.
 */
namespace Core
{
    public enum ToggleState
    {
        Marshaller,
        Track
    }

    public enum LaneCode
    {
        New,
        Sent,
        RetryWaiting,
        Cancelled
    }

    public enum ReadyState
    {
        File,
        Spawned
    }
}
