namespace Dorrimex.Framework.Logging
{
    /// <summary>
    /// Each value maps to one Serilog level in SerilogAdapter and SerilogConfigurator; a new member
    /// needs a case in both or they throw.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Information,
        Warning,
        Error,
        Fatal
    }

    public interface ILogger
    {
        #region Public Methods

        void Log(LogEntry entry);

        #endregion Public Methods
    }
}
