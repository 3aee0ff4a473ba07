namespace Dorrimex.Framework
{
    /// <summary>
    /// Tells a consumer how to interpret a reported byte value. Mixing the two modes gives wrong
    /// totals.
    /// </summary>
    public enum ByteReportType
    {
        /// <summary>
        /// Provider will report progress delta (increment) to the total value.
        /// </summary>
        Increment,

        /// <summary>
        /// Provider will report the total value each time an update occurs.
        /// </summary>
        Offset,
    }
}
