/*
 * Changes the minimum level of a shared Serilog LoggingLevelSwitch at runtime. Loggers built to be
 * controlled by that same switch apply the new level to their next events without being rebuilt.
 */
using System;
using Serilog.Core;
using Serilog.Events;

namespace Dorrimex.Framework.Logging
{
    internal class SerilogConfigurator : ILoggerConfigurator
    {
        #region Private Fields

        private readonly LoggingLevelSwitch _loggingLevelSwitch;

        #endregion Private Fields

        #region Public Constructors

        public SerilogConfigurator(LoggingLevelSwitch loggingLevelSwitch)
        {
            _loggingLevelSwitch = loggingLevelSwitch;
        }

        #endregion Public Constructors

        #region Public Methods

        public void SetMinimumLogLevel(LogLevel logLevel)
        {
            // Each application level maps to the Serilog level of the same name, so Verbose is
            // never chosen. An unmapped value throws before the assignment, which leaves the
            // current level in place.
            _loggingLevelSwitch.MinimumLevel = logLevel switch
            {
                LogLevel.Debug => LogEventLevel.Debug,
                LogLevel.Information => LogEventLevel.Information,
                LogLevel.Warning => LogEventLevel.Warning,
                LogLevel.Error => LogEventLevel.Error,
                LogLevel.Fatal => LogEventLevel.Fatal,
                _ => throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null)
            };
        }

        #endregion Public Methods
    }
}
