namespace Dorrimex.Framework.Logging
{
    /// <summary>
    /// Represents application log writer.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes one entry. Filtering by level is handled by the configurator.
        /// </summary>
        void Log(LogEntry entry);
    }
}
