namespace Dorrimex.Framework.Logging
{
    /// <summary>
    /// Specifies the importance of the event being logged.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Values are ordered by importance, so a minimum-level check can compare them directly.
        /// </summary>
        Debug,

        Information,

        Warning,

        Error,

        Fatal,
    }
}
