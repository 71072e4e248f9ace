namespace Norrelix.Log.Producer
{
    /// <summary>
    /// Holds the application's log producer.
    /// </summary>
    public static class Logging
    {
        public static ILogProducer Log { get; private set; }

        /// <summary>
        /// Replaces the producer; the previous one is closed first, so a new producer may open
        /// the same file again.
        /// </summary>
        public static void Initialize(ILogProducer producer)
        {
            Log?.CloseLog();
            Log = producer;
        }
    }
}
