namespace Norrelix.Log.Producer
{
    /// <summary>
    /// Receives the log entries written through <see cref="Logging.Log"/>.
    /// </summary>
    public interface ILogProducer
    {
        void LogError(string message);

        void LogWarning(string message);

        void LogInfo(string message);

        /// <summary>
        /// Writes what is still pending; the producer is not used afterwards.
        /// </summary>
        void CloseLog();
    }
}
