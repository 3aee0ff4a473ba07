/*
 * Sets the lowest LogLevel that still gets logged.
 */
namespace Dorrimex.Framework.Logging
{
    internal interface ILoggerConfigurator
    {
        void SetMinimumLogLevel(LogLevel logLevel);
    }
}
