/*
 * Ordered severity levels for a log entry, Debug lowest at 1, Critical highest at 4.
 */
namespace SyteTra.Logging.Enums
{
    public enum LogPriority
    {
        Debug = 1,
        Warn = 2,
        High = 3,
        Critical = 4
    }
}
