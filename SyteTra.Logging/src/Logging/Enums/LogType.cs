/*
 * Tells ordinary log entries apart from tracking events; Log is the default, value 0.
 */
namespace SyteTra.Logging.Enums
{
    public enum LogType
    {
        Log,
        Track
    }
}
