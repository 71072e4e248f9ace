namespace Norrelix.Log.Producer.Common
{
    /// <summary>
    /// Severity of a log entry, from the least to the most severe; a producer drops entries below
    /// its own level.
    /// </summary>
    public enum LogEntryType
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
