namespace Dorrimex.Framework.Logging
{
    /// <summary>
    /// Specifies the importance of the event being logged.
    /// Each value maps to one Serilog level in SerilogAdapter and SerilogConfigurator; a new member
    /// needs a case in both or they throw.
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
