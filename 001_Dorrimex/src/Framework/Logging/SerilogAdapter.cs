/*
 * Adapts Serilog to the application's ILogger. Each LogEntry goes to the Serilog method of
 * matching severity, together with its exception, which may be null, and its message.
 */
using System;

namespace Dorrimex.Framework.Logging
{
    public class SerilogAdapter : ILogger
    {
        #region Private Fields

        private readonly Serilog.ILogger _adaptee;

        #endregion Private Fields

        #region Public Constructors

        public SerilogAdapter(Serilog.ILogger adaptee)
        {
            // Filtering and output are left entirely to the wrapped Serilog logger.
            _adaptee = adaptee;
        }

        #endregion Public Constructors

        #region Public Methods

        public void Log(LogEntry entry)
        {
            switch (entry.Level)
            {
                case LogLevel.Debug:
                    {
                        // The message is passed as a Serilog message template with no property
                        // values, so any braces in it are read as template syntax rather than
                        // plain text.
                        _adaptee.Debug(entry.Exception, entry.Message);
                        break;
                    }

                case LogLevel.Information:
                    {
                        _adaptee.Information(entry.Exception, entry.Message);
                        break;
                    }

                case LogLevel.Warning:
                    {
                        _adaptee.Warning(entry.Exception, entry.Message);
                        break;
                    }

                case LogLevel.Error:
                    {
                        _adaptee.Error(entry.Exception, entry.Message);
                        break;
                    }

                case LogLevel.Fatal:
                    {
                        _adaptee.Fatal(entry.Exception, entry.Message);
                        break;
                    }

                default:
                    // Any LogLevel value outside the five handled cases, such as an integer cast
                    // to the enum, throws here and nothing is logged.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion Public Methods
    }
}
