/*
 * Defines an immutable log record and helper calls that build one at a given level and pass it to
 * ILogger.Log. Each helper creates a new LogEntry, so a null message throws ArgumentNullException
 * before the logger sees anything. Overloads that take no exception pass null for it.
 */
using System;

namespace Dorrimex.Framework.Logging
{
    public class LogEntry
    {
        #region Public Constructors

        public LogEntry(LogLevel level, Exception exception, string message)
        {
            // The exception is stored as given and may be null, and the level is not checked
            // against the enum's members.
            Message = message ?? throw new ArgumentNullException("message");
            Level = level;
            Message = message;
            Exception = exception;
        }

        #endregion Public Constructors

        #region Public Fields

        /// <summary>
        /// These are public readonly fields, so an entry cannot change after construction.
        /// </summary>
        public readonly LogLevel Level;
        public readonly Exception Exception;
        public readonly string Message;

        #endregion Public Fields
    }

    public static class LoggerExtensions
    {
        #region Public Methods

        public static string GetCurrentLogFilePath(this ILogger logger)
        {
            // The path is built from AppDataFolderPath, a Logs folder and the local date taken
            // from DateTime.Now, so the file name changes at local midnight. The surrounding
            // interpolated string only wraps the Combine result.
            return $@"{System.IO.Path.Combine(Dorrimex.Core.Global.AppDataFolderPath, "Logs", $"log{System.DateTime.Now:yyyMMdd}.txt")}";
        }

        public static void Fatal(this ILogger logger, Exception exception, string message)
        {
            logger.Log(new LogEntry(LogLevel.Fatal, exception, message));
        }

        public static void Warn(this ILogger logger, Exception exception, string message)
        {
            logger.Log(new LogEntry(LogLevel.Warning, exception, message));
        }

        public static void Error(this ILogger logger, Exception exception, string message)
        {
            logger.Log(new LogEntry(LogLevel.Error, exception, message));
        }

        public static void Error(this ILogger logger, string message)
        {
            logger.Log(new LogEntry(LogLevel.Error, null, message));
        }

        public static void Info(this ILogger logger, string message)
        {
            logger.Log(new LogEntry(LogLevel.Information, null, message));
        }

        public static void Warn(this ILogger logger, string message)
        {
            logger.Log(new LogEntry(LogLevel.Warning, null, message));
        }

        public static void Debug(this ILogger logger, string message)
        {
            logger.Log(new LogEntry(LogLevel.Debug, null, message));
        }

        #endregion Public Methods
    }
}
