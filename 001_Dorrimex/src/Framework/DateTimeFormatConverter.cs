using Newtonsoft.Json.Converters;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Sets date and time output format for serialized date and time values.
    /// </summary>
    internal class DateTimeFormatConverter : IsoDateTimeConverter
    {
        /// <summary>
        /// The format string is handed to IsoDateTimeConverter and applies to every date this
        /// converter writes.
        /// </summary>
        public DateTimeFormatConverter(string format)
        {
            DateTimeFormat = format;
        }
    }
}
